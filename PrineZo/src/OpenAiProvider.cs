using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>
    /// The OpenAI provider. One key taken here reaches the chat models for the typewriter Help and
    /// for reading checks, and the GPT Image model for the Imagine Studio.
    ///
    /// Speech is NOT decided here. Announcing (speech out) and Dictation (speech in) are chosen
    /// separately in Devices.
    ///
    /// The reply shape differs from Grok's (a "choices" array, parts in "content"), so each call is
    /// parsed by its own shape and reuses the shared AiProviderHttp transport.
    /// </summary>
    public sealed class OpenAiProvider : IAiProvider
    {
        /// <summary>
        /// Chat completions endpoint shared by Help answers, key tests and check reading; the reply
        /// is read from its "choices" array.
        /// </summary>
        private const string ChatUrl = "https://api.openai.com/v1/chat/completions";
        private const string ImageUrl = "https://api.openai.com/v1/images/generations";
        /// <summary>
        /// Sent as the model for both generation and edits, so the two always draw with the same
        /// engine.
        /// </summary>
        private const string ImageModel = "gpt-image-1";

        /// <summary>The provider's catalog id; the key and model for it are kept under it.</summary>
        public string Id { get { return "openai"; } }
        public string DisplayName { get { return "OpenAI"; } }

        public AiCapability Capabilities
        {
            get { return AiCapability.TextChat | AiCapability.Vision | AiCapability.ImageGeneration; }
        }

        /// <summary>The note shown under its key, telling the operator what this provider reaches.</summary>
        public string GapNote
        {
            get
            {
                return "OpenAI can answer Help questions, read checks, and create images with its own "
                    + "image model. Dictation (speech in) and Annunciation (speech out) are chosen "
                    + "separately. A provider that cannot speak leaves announcements on Windows speech.";
            }
        }

        /// <summary>The chat model used when the operator has not chosen one.</summary>
        public string DefaultTextModel { get { return "gpt-4.1"; } }

        /// <summary>Label for this provider's key box on the Devices desk.</summary>
        public string KeyLabel { get { return "OpenAI API key"; } }

        /// <summary>Label for this provider's image engine on the Imagine desk.</summary>
        public string ImageModelName { get { return "GPT Image"; } }

        public bool Supports(AiCapability capability)
        {
            // All requested flags must be present: asking for TextChat | Vision is true only when
            // both are set.
            return (Capabilities & capability) == capability;
        }

        /// <summary>Verifies the key with a one-token chat on <paramref name="modelId"/> (the operator's, else our default).</summary>
        public async Task<AskLorleVelResult> TestKeyAsync(string apiKey, string modelId)
        {
            // A blank or whitespace key is refused before any request goes out, so a test never
            // calls out without a key.
            if (string.IsNullOrWhiteSpace(apiKey)) return AiProviderSupport.NeedKey(DisplayName);
            // The key is trimmed only here; 16 tokens leaves room for the one-word "ok" reply that
            // TestReply judges.
            return AiProviderSupport.TestReply(await CompleteAsync(apiKey.Trim(), modelId, string.Empty, null, "Reply with the single word ok.", null, 16, AskLorleVelClient.TestTimeout));
        }

        public Task<AskLorleVelResult> AnswerAsync(string apiKey, string modelId, string systemPrompt, IReadOnlyList<AskLorleVelTurn> earlier, string userMessage)
        {
            // Help replies are capped at 700 tokens and wait the Help answer timeout.
            return CompleteAsync(apiKey, modelId, systemPrompt, earlier, userMessage, null, 700, AskLorleVelClient.AnswerTimeout);
        }

        public async Task<string> ReadImagesAsync(string apiKey, string modelId, string prompt, IReadOnlyList<byte[]> jpegImages)
        {
            // Check reading shares the vision request timeout with the Grok reader and caps the
            // reply at 400 tokens.
            AskLorleVelResult result = await CompleteAsync(apiKey, modelId, string.Empty, null, prompt, jpegImages, 400, GrokVisionAmountOcr.RequestTimeout);
            // Any failure collapses to null, so callers cannot tell an error from an empty answer.
            return result.Ok ? result.Text : null;
        }

        public Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath)
        {
            // Without a choice the picture is landscape 3:2 at standard quality.
            return GenerateImageAsync(apiKey, prompt, savePath, "3:2", "standard");
        }

        /// <summary>1:1, 3:2 and 2:3 are the three shapes gpt-image-1 draws.</summary>
        public System.Collections.Generic.IReadOnlyList<AiImageOption> ImageAspectRatios
        {
            get { return new[] { AiImageChoices.Ratio("1:1"), AiImageChoices.Ratio("3:2"), AiImageChoices.Ratio("2:3") }; }
        }

        /// <summary>gpt-image-1 is rendered as "medium" (standard) or "high" (high).</summary>
        public System.Collections.Generic.IReadOnlyList<AiImageOption> ImageQualities
        {
            get { return AiImageChoices.BothQualities; }
        }

        /// <summary>The edits endpoint takes the source as multipart, which this provider builds.</summary>
        public bool SupportsImageEdit { get { return true; } }

        /// <summary>gpt-image-1: the aspect ratio is mapped to one of its sizes, the quality to its own names.</summary>
        public async Task<System.Drawing.Image> GenerateImageAsync(string apiKey, string prompt, string savePath, string aspectRatio, string quality)
        {
            string size;
            // Any ratio other than 1:1 or 2:3, including null or an unlisted one, falls to
            // landscape 1536x1024.
            switch (aspectRatio)
            {
                case "1:1": size = "1024x1024"; break;
                case "2:3": size = "1024x1536"; break;
                default: size = "1536x1024"; break;
            }
            // Only "high" in any case selects high; every other value, null included, becomes
            // "medium".
            string apiQuality = string.Equals(quality, "high", StringComparison.OrdinalIgnoreCase) ? "high" : "medium";

            var body = new JsonObject
            {
                ["model"] = ImageModel,
                ["prompt"] = prompt ?? string.Empty,
                ["size"] = size,
                ["quality"] = apiQuality,
                ["n"] = 1
            };

            // The key goes in the Authorization header, set on the request by the delegate rather
            // than on a shared client.
            AiHttpBody response = await AiProviderHttp.PostJsonAsync(ImageUrl, body.ToJsonString(), TimeSpan.FromSeconds(60), delegate (HttpRequestMessage request)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            }, DisplayName);
            if (!response.Ok)
            {
                // Failure is reported through ImageUnavailable, and null is returned.
                AiProviderSupport.ImageUnavailable(response.Error);
                return null;
            }
            // A reply that cannot be parsed gives null bytes, and SaveBitmap receives them as they
            // are.
            byte[] bytes = await ReadImageBytesAsync(response.Body);
            return AiProviderSupport.SaveBitmap(bytes, savePath);
        }

        public Task<string> TranscribeAsync(string apiKey, byte[] wav)
            => Task.FromResult<string>(null);

        public Task<byte[]> SpeakAsync(string apiKey, string text)
            => Task.FromResult<byte[]>(null);

        /// <summary>Edits an image with OpenAI's images/edits endpoint (multipart: the image and its prompt).</summary>
        public async Task<ImagineEditResult> EditImageAsync(string apiKey, System.Drawing.Image source, string editPrompt, string savePath)
        {
            try
            {
                // Edits build their own multipart request, so they do not pass through
                // AiProviderHttp and carry their own 60-second timeout.
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
                using (var form = new MultipartFormDataContent())
                {
                    form.Add(new StringContent(ImageModel), "model");
                    form.Add(new StringContent(editPrompt ?? string.Empty), "prompt");
                    // The source is always sent as PNG whatever its format, and the content type
                    // and file name match that.
                    var image = new ByteArrayContent(AiProviderSupport.PngBytes(source));
                    image.Headers.ContentType = new MediaTypeHeaderValue("image/png");
                    form.Add(image, "image", "image.png");

                    using (var request = new HttpRequestMessage(HttpMethod.Post, "https://api.openai.com/v1/images/edits"))
                    {
                        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
                        // The request takes the form as its content, so both are disposed when the
                        // outer using blocks end.
                        request.Content = form;
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            // The body is read before the status is checked, though it is parsed
                            // only on success.
                            string body = await response.Content.ReadAsStringAsync();
                            if (!response.IsSuccessStatusCode)
                            {
                                // On a failed status only the status code and provider name form
                                // the message; the reply body is not shown.
                                AiProviderSupport.ImageUnavailable(AskLorleVelClient.MessageForProvider((int)response.StatusCode, DisplayName));
                                return null;
                            }
                            byte[] bytes = await ReadImageBytesAsync(body);
                            System.Drawing.Image saved = AiProviderSupport.SaveBitmap(bytes, savePath);
                            // A save that produces no image gives null rather than a result with
                            // no picture.
                            if (saved == null) return null;
                            // ImageUrl holds the local save path, not a remote link.
                            return new ImagineEditResult { Image = saved, ImageUrl = savePath };
                        }
                    }
                }
            }
            catch (Exception)
            {
                AiProviderSupport.ImageUnavailable(AskLorleVelClient.OfflineFor(DisplayName));
                return null;
            }
        }

        private async Task<AskLorleVelResult> CompleteAsync(string apiKey, string modelId, string systemPrompt, IReadOnlyList<AskLorleVelTurn> earlier, string userMessage, IReadOnlyList<byte[]> jpegImages, int maxTokens, TimeSpan timeout)
        {
            var messages = new JsonArray();
            // A blank system prompt leaves out the system message entirely rather than sending an
            // empty one.
            if (!string.IsNullOrWhiteSpace(systemPrompt))
                messages.Add(new JsonObject { ["role"] = "system", ["content"] = systemPrompt.Trim() });
            // Only the turns Recent keeps are resent; each turn is trimmed and mapped to "user" or
            // "assistant".
            foreach (AskLorleVelTurn turn in AiProviderSupport.Recent(earlier))
            {
                messages.Add(new JsonObject { ["role"] = turn.FromUser ? "user" : "assistant", ["content"] = turn.Text.Trim() });
            }
            // The check image rides along as an image part, OpenAI's shape for it.
            messages.Add(new JsonObject { ["role"] = "user", ["content"] = UserContent(userMessage, jpegImages) });

            var body = new JsonObject
            {
                ["model"] = AiProviderSupport.ModelOr(modelId, DefaultTextModel),
                ["max_tokens"] = maxTokens,
                ["messages"] = messages
            };

            AiHttpBody response = await AiProviderHttp.PostJsonAsync(ChatUrl, body.ToJsonString(), timeout, delegate (HttpRequestMessage request)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", apiKey);
            }, DisplayName);
            if (!response.Ok) return AskLorleVelResult.Failed(response.Error);

            string answer = ReadChoice(response.Body);
            // A reply that parses to empty text is a failure, so an empty answer never reaches the
            // screen as success.
            return answer.Length == 0
                ? AskLorleVelResult.Failed("Ask LorleVel™ could not get an answer. Try again in a moment.")
                : AskLorleVelResult.Answer(answer);
        }

        /// <summary>A question alone is a plain string; a question with a check in it is a content array.</summary>
        private static JsonNode UserContent(string userMessage, IReadOnlyList<byte[]> jpegImages)
        {
            // With no images the content stays a plain string, the shape that text-only chat
            // sends.
            if (jpegImages == null || jpegImages.Count == 0) return (userMessage ?? string.Empty);
            var parts = new JsonArray();
            foreach (byte[] jpeg in jpegImages)
            {
                // Null or empty images are skipped, so a list of only empty images still yields an
                // array holding just the text part.
                if (jpeg == null || jpeg.Length == 0) continue;
                parts.Add(new JsonObject
                {
                    ["type"] = "image_url",
                    ["image_url"] = new JsonObject { ["url"] = "data:image/jpeg;base64," + Convert.ToBase64String(jpeg) }
                });
            }
            // The text part comes after the images.
            parts.Add(new JsonObject { ["type"] = "text", ["text"] = userMessage ?? string.Empty });
            return parts;
        }

        /// <summary>The "choices" array's first message content, in OpenAI's own shape.</summary>
        private static string ReadChoice(string body)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(body))
                {
                    JsonElement root = document.RootElement;
                    // A missing or empty "choices" array yields empty text, which CompleteAsync
                    // turns into a failure.
                    if (!root.TryGetProperty("choices", out JsonElement choices) || choices.GetArrayLength() == 0)
                        return string.Empty;
                    JsonElement message = choices[0].GetProperty("message");
                    // Content that is not a string, such as null, gives empty text.
                    if (message.TryGetProperty("content", out JsonElement content) && content.ValueKind == JsonValueKind.String)
                        return (content.GetString() ?? string.Empty).Trim();
                    return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// gpt-image-1 answers with the picture base64-encoded in data[0].b64_json, not a link; an
        /// older URL-shaped answer is followed too.
        /// </summary>
        private static async Task<byte[]> ReadImageBytesAsync(string body)
        {
            try
            {
                using (JsonDocument document = JsonDocument.Parse(body))
                {
                    JsonElement data = document.RootElement.GetProperty("data");
                    if (data.GetArrayLength() == 0) return null;
                    JsonElement first = data[0];
                    if (first.TryGetProperty("b64_json", out JsonElement base64) && base64.ValueKind == JsonValueKind.String)
                        return Convert.FromBase64String(base64.GetString() ?? string.Empty);
                    if (first.TryGetProperty("url", out JsonElement url) && url.ValueKind == JsonValueKind.String)
                    {
                        // The linked picture is fetched with a separate 30-second timeout and
                        // without the API key.
                        using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                            return await client.GetByteArrayAsync(url.GetString());
                    }
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
