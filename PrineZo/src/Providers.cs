/*
 * Two IAiProvider implementations that the program can choose between. The xAI provider hands
 * chat, key tests and speech to separate client classes and builds only the vision request itself,
 * sending it through the same responses call used for chat. Image generation and editing create a
 * fresh GrokImagineClient on each call. The Anthropic provider builds every test, chat and vision
 * request through one private CompleteAsync, which posts to the messages endpoint and joins the
 * text parts of the reply. Features Claude lacks answer with null results, empty option lists and
 * a notice shown through AiProviderSupport.
 */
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
    /// xAI provider. Grok covers everything: chat on the conversation endpoint,
    /// vision on the responses endpoint, images on Grok Imagine, speech on the
    /// xAI speech client.
    /// </summary>
    public sealed class XaiAiProvider : IAiProvider
    {
        public string Id { get { return "xai"; } }
        public string DisplayName { get { return "xAI Grok"; } }

        public AiCapability Capabilities
        {
            get
            {
                return AiCapability.TextChat | AiCapability.Vision | AiCapability.ImageGeneration
                    | AiCapability.SpeechToText | AiCapability.TextToSpeech;
            }
        }

        public string GapNote
        {
            get
            {
                return "xAI Grok can answer Help questions, read checks, and create images with Grok Imagine. "
                    + AiProviderSupport.VoiceSentence;
            }
        }

        public string DefaultTextModel { get { return "grok-4.7"; } }
        public string KeyLabel { get { return "xAI API Key"; } }
        public string ImageModelName { get { return "Grok Imagine"; } }

        /// <summary>
        /// True only when every flag in capability is set, so asking for Vision and TextToSpeech
        /// together needs both; a zero argument yields true, since zero masked with anything is
        /// zero.
        /// </summary>
        public bool Supports(AiCapability capability) { return (Capabilities & capability) == capability; }

        public Task<AskLorleVelResult> TestKeyAsync(string apiKey, string modelId)
        {
            return AskLorleVelClient.TestKeyAsync(apiKey, modelId);
        }

        public async Task<AskLorleVelResult> AnswerAsync(string apiKey, string modelId, string systemPrompt,
            IReadOnlyList<AskLorleVelTurn> earlier, string userMessage)
        {
            // The shared client assembles the body from the system prompt, earlier turns and the
            // new message; this method only chooses the answer timeout.
            string body = AskLorleVelClient.BuildConversationJson(modelId, systemPrompt, earlier, userMessage);
            return await AskLorleVelClient.PostResponsesAsync(
                apiKey, body, AskLorleVelClient.AnswerTimeout, false);
        }

        public async Task<string> ReadImagesAsync(string apiKey, string modelId, string prompt, IReadOnlyList<byte[]> jpegImages)
        {
            string body = BuildVisionJson(modelId, prompt, jpegImages);
            // An empty body means no usable image was supplied, so no request is sent and the
            // caller gets null, the same value a failed request gives.
            if (body.Length == 0) return null;
            AskLorleVelResult result = await AskLorleVelClient.PostResponsesAsync(
                apiKey, body, GrokVisionAmountOcr.RequestTimeout, false);
            return result.Ok ? result.Text : null;
        }

        /// <summary>
        /// This overload leaves ratio and model to GrokImagineClient's own defaults, while the
        /// five-argument overload below chooses them here.
        /// </summary>
        public async Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath)
        {
            GrokImagineClient imagine = new GrokImagineClient(apiKey);
            return await imagine.GenerateAndDownloadImageAsync(prompt, savePath);
        }

        // Grok Imagine offers the shapes and both depths.

        public IReadOnlyList<AiImageOption> ImageAspectRatios
        {
            get
            {
                // A fresh array is built each time the property is read.
                return new[]
                {
                    AiImageChoices.Ratio("1:1"), AiImageChoices.Ratio("2:3"),
                    AiImageChoices.Ratio("3:2"), AiImageChoices.Ratio("16:9"),
                    AiImageChoices.Ratio("9:16"), AiImageChoices.Ratio("4:3"),
                    AiImageChoices.Ratio("3:4"), AiImageChoices.Ratio("2:1")
                };
            }
        }

        public IReadOnlyList<AiImageOption> ImageQualities { get { return AiImageChoices.BothQualities; } }

        // xAI is the one provider that reshapes an existing picture, so the
        // generate-only notice stays off this tile.
        public bool SupportsImageEdit { get { return true; } }

        public async Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt,
            string savePath, string aspectRatio, string quality)
        {
            // Only "high", in any letter case, picks the quality model; null, empty or any other
            // value gets the standard model.
            string model = string.Equals(quality, "high", StringComparison.OrdinalIgnoreCase)
                ? "grok-imagine-image-quality" : "grok-imagine-image";
            GrokImagineClient imagine = new GrokImagineClient(apiKey);
            return await imagine.GenerateAndDownloadImageAsync(
                prompt, savePath, string.IsNullOrWhiteSpace(aspectRatio) ? "16:9" : aspectRatio, model, true);
        }

        public async Task<ImagineEditResult> EditImageAsync(string apiKey, System.Drawing.Image source,
            string editPrompt, string savePath)
        {
            GrokImagineClient imagine = new GrokImagineClient(apiKey);
            return await imagine.EditImageAsync(source, editPrompt, savePath);
        }

        public Task<string> TranscribeAsync(string apiKey, byte[] wav)
        {
            return XaiSpeechClient.TranscribeAsync(apiKey, wav);
        }

        public Task<byte[]> SpeakAsync(string apiKey, string text)
        {
            return XaiSpeechClient.SpeakAsync(apiKey, text);
        }

        /// <summary>
        /// Builds the responses request body for reading up to three JPEG images.
        /// </summary>
        private static string BuildVisionJson(string modelId, string prompt, IReadOnlyList<byte[]> jpegImages)
        {
            JsonArray content = new JsonArray();
            if (jpegImages != null)
            {
                foreach (byte[] jpeg in jpegImages)
                {
                    // At most three non-empty images are kept and null or empty arrays are
                    // skipped, so five images in give three image parts followed by the text part.
                    if (jpeg == null || jpeg.Length == 0 || content.Count >= 3) continue;
                    content.Add(new JsonObject
                    {
                        ["type"] = "input_image",
                        ["image_url"] = "data:image/jpeg;base64," + Convert.ToBase64String(jpeg),
                        ["detail"] = "high"
                    });
                }
            }
            // With no usable image the caller receives an empty string instead of a request body.
            if (content.Count == 0) return string.Empty;
            // The prompt goes after the images as the last content part, and a null prompt is sent
            // as empty text.
            content.Add(new JsonObject { ["type"] = "input_text", ["text"] = prompt ?? string.Empty });
            JsonObject root = new JsonObject
            {
                ["model"] = string.IsNullOrWhiteSpace(modelId) ? "grok-4.3" : modelId.Trim(),
                ["store"] = false,
                ["reasoning"] = new JsonObject { ["effort"] = "none" },
                ["input"] = new JsonArray
                {
                    new JsonObject { ["role"] = "user", ["content"] = content }
                }
            };
            return root.ToJsonString();
        }
    }

    /// <summary>
    /// Anthropic Claude. Chat and vision are implemented; images and speech are
    /// not something Claude does, and the provider does not pretend otherwise.
    /// </summary>
    public sealed class AnthropicAiProvider : IAiProvider
    {
        public const string ImageGapSentence =
            "Claude can answer Help questions and read checks, but it can't generate images. "
            + "Grok Imagine image generation won't be available with this provider.";

        private const string MessagesUrl = "https://api.anthropic.com/v1/messages";

        public string Id { get { return "anthropic"; } }
        public string DisplayName { get { return "Anthropic Claude"; } }
        public AiCapability Capabilities { get { return AiCapability.TextChat | AiCapability.Vision; } }
        public string GapNote
        {
            get { return ImageGapSentence + " " + AiProviderSupport.VoiceSentence; }
        }
        public string DefaultTextModel { get { return "claude-sonnet-4-5"; } }
        public string KeyLabel { get { return "Claude API key"; } }
        public string ImageModelName { get { return string.Empty; } }

        public bool Supports(AiCapability capability) { return (Capabilities & capability) == capability; }

        public async Task<AskLorleVelResult> TestKeyAsync(string apiKey, string modelId)
        {
            // A blank key fails before any network call. A present key is trimmed before use,
            // unlike in AnswerAsync and ReadImagesAsync, which pass the key as given.
            if (string.IsNullOrWhiteSpace(apiKey)) return AiProviderSupport.NeedKey(DisplayName);
            // The test is a small real request capped at 16 output tokens with no system prompt or
            // history; TestReply then swaps any successful reply for the fixed KeyWorks sentence.
            AskLorleVelResult reply = await CompleteAsync(apiKey.Trim(), modelId, string.Empty, null,
                "Reply with the single word ok.", null, 16, AskLorleVelClient.TestTimeout);
            return AiProviderSupport.TestReply(reply);
        }

        public Task<AskLorleVelResult> AnswerAsync(string apiKey, string modelId, string systemPrompt,
            IReadOnlyList<AskLorleVelTurn> earlier, string userMessage)
        {
            // Chat answers are capped at 700 output tokens and vision reads at 400.
            return CompleteAsync(apiKey, modelId, systemPrompt, earlier, userMessage, null, 700,
                AskLorleVelClient.AnswerTimeout);
        }

        public async Task<string> ReadImagesAsync(string apiKey, string modelId, string prompt,
            IReadOnlyList<byte[]> jpegImages)
        {
            AskLorleVelResult reply = await CompleteAsync(apiKey, modelId, string.Empty, null, prompt, jpegImages,
                400, GrokVisionAmountOcr.RequestTimeout);
            // Vision callers get only the text or null, so the failure message in reply is
            // dropped.
            return reply.Ok ? reply.Text : null;
        }

        public Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath)
        {
            // The notice is shown before the null result is returned, so every generation request
            // through this provider ends in that prompt.
            AiProviderSupport.ImageUnavailable(ImageGapSentence);
            return Task.FromResult<System.Drawing.Image>(null);
        }

        public Task<ImagineEditResult> EditImageAsync(string apiKey, System.Drawing.Image source,
            string editPrompt, string savePath)
        {
            return AiProviderSupport.EditUnavailable(DisplayName);
        }

        public IReadOnlyList<AiImageOption> ImageAspectRatios => System.Array.Empty<AiImageOption>();

        public IReadOnlyList<AiImageOption> ImageQualities => System.Array.Empty<AiImageOption>();

        public bool SupportsImageEdit => false;

        /// <summary>
        /// Ratio and quality are ignored, so this lands on the same notice and null result as the
        /// three-argument overload.
        /// </summary>
        public Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath,
            string aspectRatio, string quality)
            => GenerateImageAsync(apiKey, prompt, savePath);

        /// <summary>
        /// Claude has no speech support here: both speech methods return already completed tasks
        /// holding null.
        /// </summary>
        public Task<string> TranscribeAsync(string apiKey, byte[] wav)
            => Task.FromResult<string>(null);

        public Task<byte[]> SpeakAsync(string apiKey, string text)
            => Task.FromResult<byte[]>(null);

        private async Task<AskLorleVelResult> CompleteAsync(string apiKey, string modelId, string systemPrompt,
            IReadOnlyList<AskLorleVelTurn> earlier, string userMessage, IReadOnlyList<byte[]> jpegImages,
            int maxTokens, TimeSpan timeout)
        {
            JsonArray messages = new JsonArray();
            // History comes from Recent, so at most six non-blank turns precede the new message,
            // each trimmed and marked user or assistant by FromUser.
            foreach (AskLorleVelTurn turn in AiProviderSupport.Recent(earlier))
            {
                messages.Add(new JsonObject
                {
                    ["role"] = turn.FromUser ? "user" : "assistant",
                    ["content"] = turn.Text.Trim()
                });
            }
            // The new message always goes last and from the user; with images it becomes a list of
            // parts instead of a plain string.
            messages.Add(new JsonObject { ["role"] = "user", ["content"] = UserContent(userMessage, jpegImages) });

            JsonObject root = new JsonObject
            {
                ["model"] = AiProviderSupport.ModelOr(modelId, DefaultTextModel),
                ["max_tokens"] = maxTokens,
                ["messages"] = messages
            };
            // The system prompt goes in a top-level field, not as a message, and is left out
            // entirely when blank.
            if (!string.IsNullOrWhiteSpace(systemPrompt)) root["system"] = systemPrompt.Trim();

            AiHttpBody reply = await AiProviderHttp.PostJsonAsync(MessagesUrl, root.ToJsonString(), timeout,
                request =>
                {
                    // The key travels in its own header next to a fixed API version header;
                    // TryAddWithoutValidation adds both without the format checks that Add
                    // performs.
                    request.Headers.TryAddWithoutValidation("x-api-key", apiKey);
                    request.Headers.TryAddWithoutValidation("anthropic-version", "2023-06-01");
                }, DisplayName);
            // A transport or HTTP failure keeps the error text that AiProviderHttp produced.
            if (!reply.Ok) return AskLorleVelResult.Failed(reply.Error);

            string text = ReadContentText(reply.Body);
            // A reply that holds no text parts, or that does not parse, becomes a generic failure
            // instead of an empty answer.
            return text.Length == 0
                ? AskLorleVelResult.Failed("Ask LorleVel™ could not get an answer. Try again in a moment.")
                : AskLorleVelResult.Answer(text);
        }

        private static JsonNode UserContent(string userMessage, IReadOnlyList<byte[]> jpegImages)
        {
            // With no images the content is a bare string; otherwise it is an array of image parts
            // followed by one text part.
            if (jpegImages == null || jpegImages.Count == 0) return userMessage ?? string.Empty;

            JsonArray content = new JsonArray();
            foreach (byte[] jpeg in jpegImages)
            {
                // Unlike the xAI vision body there is no limit on image count, and if every array
                // is empty the content holds only the text part.
                if (jpeg == null || jpeg.Length == 0) continue;
                content.Add(new JsonObject
                {
                    ["type"] = "image",
                    ["source"] = new JsonObject
                    {
                        ["type"] = "base64",
                        ["media_type"] = "image/jpeg",
                        ["data"] = Convert.ToBase64String(jpeg)
                    }
                });
            }
            content.Add(new JsonObject { ["type"] = "text", ["text"] = userMessage ?? string.Empty });
            return content;
        }

        private static string ReadContentText(string body)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(body))
                {
                    JsonElement content;
                    // A missing or non-array content field yields an empty string, which
                    // CompleteAsync turns into a failure.
                    if (!doc.RootElement.TryGetProperty("content", out content)
                        || content.ValueKind != JsonValueKind.Array) return string.Empty;
                    StringBuilder text = new StringBuilder();
                    foreach (JsonElement part in content.EnumerateArray())
                    {
                        JsonElement value;
                        // Only parts with a string text field count and other kinds are skipped;
                        // two text parts "Hello" and "world" join as "Hello world".
                        if (part.ValueKind == JsonValueKind.Object
                            && part.TryGetProperty("text", out value)
                            && value.ValueKind == JsonValueKind.String)
                        {
                            if (text.Length > 0) text.Append(' ');
                            text.Append(value.GetString());
                        }
                    }
                    return text.ToString().Trim();
                }
            }
            catch (JsonException)
            {
                // Malformed JSON yields an empty string here, while exception types other than
                // JsonException are not caught.
                return string.Empty;
            }
        }
    }
}
