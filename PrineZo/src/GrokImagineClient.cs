/*
 * Creates and edits pictures through a remote image service, then saves and returns them. Each
 * public method checks its arguments and posts a JSON request through CallImagineApiAsync. That
 * helper returns the first image URL in the reply. The caller then downloads the bytes to the
 * given path and returns a detached Bitmap copy. LastFailure is instance state: the generate path
 * clears it first, and each of its failure branches fills it and returns null. The edit path
 * returns null only when no URL came back, and lets other errors throw.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace PrineZo
{
    public class GrokImagineClient
    {
        /// <summary>
        /// Sent as the Bearer token on every API request; the constructor refuses null.
        /// </summary>
        private readonly string _apiKey;

        /// <summary>
        /// Holds the reason behind the latest null result. Only the generate path clears it, so
        /// after an edit it may still hold an older message.
        /// </summary>
        public string LastFailure { get; private set; } = string.Empty;

        public GrokImagineClient(string apiKey)
        {
            _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
        }

        /// <summary>
        /// Shortcut for a 16:9 picture from the quality model, with the error dialog shown on
        /// failure.
        /// </summary>
        public Task<Image> GenerateAndDownloadImageAsync(string prompt, string savePath)
        {
            return GenerateAndDownloadImageAsync(prompt, savePath, "16:9", "grok-imagine-image-quality");
        }

        public async Task<Image> GenerateAndDownloadImageAsync(string prompt, string savePath, string aspectRatio, string model, bool showDialog = true)
        {
            // Cleared first so that the check further down can tell whether the helper recorded a
            // reason during this call.
            LastFailure = string.Empty;

            if (string.IsNullOrWhiteSpace(prompt))
            {
                throw new ArgumentException("Prompt is required", nameof(prompt));
            }

            if (string.IsNullOrWhiteSpace(savePath))
            {
                throw new ArgumentException("Save path is required", nameof(savePath));
            }

            string? imageUrl;
            try
            {
                // Network errors and a non-JSON success body throw inside the helper and are
                // caught here. An HTTP error status instead returns null with LastFailure already
                // set.
                imageUrl = await CallGrokImagineGenerateApiAsync(prompt, aspectRatio, model, showDialog);
            }
            catch (Exception ex)
            {
                LastFailure = ex.Message;
                SimpleFileLogger.LogWarning("Grok Imagine did not return a picture. " + ex.Message);
                return null;
            }
            if (string.IsNullOrWhiteSpace(imageUrl))
            {
                // Keeps the helper's more specific reason, such as the HTTP status and body text,
                // rather than overwriting it with the generic one.
                if (LastFailure.Length == 0)
                {
                    LastFailure = "The image service did not return a picture.";
                    SimpleFileLogger.LogWarning("Grok Imagine did not return a picture.");
                }
                return null;
            }

            string finalSavePath = savePath;

            try
            {
                using var httpClient = new HttpClient();
                // The picture URL is fetched without the API key. The file is written before the
                // bytes are decoded, so a download that is not a valid image still lands on disk,
                // then fails in CopyBitmap and returns null.
                byte[] imageData = await httpClient.GetByteArrayAsync(imageUrl);
                await File.WriteAllBytesAsync(finalSavePath, imageData);
                return CopyBitmap(imageData);
            }
            catch (Exception ex)
            {
                LastFailure = ex.Message;
                SimpleFileLogger.LogWarning("Grok Imagine picture could not be saved. " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Unlike generation there is no catch here, so failures in the request, download, file
        /// write or decode propagate to the caller. The result's ImageUrl is filled with the local
        /// save path.
        /// </summary>
        public async Task<ImagineEditResult> EditImageAsync(Image sourceImage, string editPrompt, string savePath)
        {
            if (sourceImage == null)
            {
                throw new ArgumentNullException(nameof(sourceImage));
            }
            if (string.IsNullOrWhiteSpace(editPrompt))
            {
                throw new ArgumentException("Edit prompt is required", nameof(editPrompt));
            }
            if (string.IsNullOrWhiteSpace(savePath))
            {
                throw new ArgumentException("Save path is required", nameof(savePath));
            }

            byte[] imageBytes;
            using (var ms = new MemoryStream())
            {
                // Normalize to PNG for consistent API processing
                using (var bmp = new Bitmap(sourceImage))
                {
                    // Re-encoding as PNG keeps the bytes consistent with the image/png data URL
                    // built in CallGrokImagineEditApiAsync.
                    bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    imageBytes = ms.ToArray();
                }
            }

            // Edits always pass true for the dialog flag, so a failed edit shows the error dialog.
            string? imageUrl = await CallGrokImagineEditApiAsync(imageBytes, editPrompt);
            if (string.IsNullOrWhiteSpace(imageUrl))
            {
                return null;
            }

            // Always overwrite the same edited download. Do not increment filenames per edit.
            string finalSavePath = savePath;

            using var httpClient = new HttpClient();
            byte[] imageData = await httpClient.GetByteArrayAsync(imageUrl);
            await File.WriteAllBytesAsync(finalSavePath, imageData);

            Image resultImage = CopyBitmap(imageData);
            return new ImagineEditResult
            {
                Image = resultImage,
                ImageUrl = finalSavePath
            };
        }

        /// <summary>
        /// A blank model or aspect ratio falls back to the same defaults as the short overload. The
        /// anonymous type's property names become the JSON keys, which is why aspect_ratio is
        /// spelled that way.
        /// </summary>
        private async Task<string> CallGrokImagineGenerateApiAsync(string prompt, string aspectRatio, string model, bool showDialog)
        {
            var request = new
            {
                model = string.IsNullOrWhiteSpace(model) ? "grok-imagine-image-quality" : model,
                prompt,
                aspect_ratio = string.IsNullOrWhiteSpace(aspectRatio) ? "16:9" : aspectRatio
            };

            return await CallImagineApiAsync("https://api.x.ai/v1/images/generations", request, showDialog);
        }

        /// <summary>
        /// A GDI+ Bitmap built from a stream needs that stream kept open while it lives. Copying
        /// into a new Bitmap detaches the result, so the stream and the temporary bitmap can be
        /// disposed.
        /// </summary>
        private static Bitmap CopyBitmap(byte[] imageData)
        {
            using MemoryStream ms = new MemoryStream(imageData);
            using Bitmap tmp = new Bitmap(ms);
            return new Bitmap(tmp);
        }

        private async Task<string> CallGrokImagineEditApiAsync(byte[] imageBytes, string editPrompt)
        {
            // The image travels inline as base64, so the request body is about four thirds the
            // size of the PNG.
            string base64Image = Convert.ToBase64String(imageBytes);
            string dataUrl = $"data:image/png;base64,{base64Image}";

            var request = new
            {
                model = "grok-imagine-image-quality",
                prompt = editPrompt,
                image = new
                {
                    url = dataUrl,
                    type = "image_url"
                }
            };

            return await CallImagineApiAsync("https://api.x.ai/v1/images/edits", request, true);
        }

        /// <summary>
        /// Shared POST helper that returns an image URL or null, recording the reason in
        /// LastFailure on each null path. The body is read before the status check so that error
        /// text is available for the log.
        /// </summary>
        private async Task<string> CallImagineApiAsync(string endpoint, object requestBody, bool showDialog)
        {
            using var httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _apiKey);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            string requestJson = JsonSerializer.Serialize(requestBody);
            var content = new StringContent(requestJson, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await httpClient.PostAsync(endpoint, content);
            string responseJson = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                // Failure detail goes to the log, not the patron's screen. It holds the
                // HTTP status and the service's error text.
                string detail = responseJson == null ? string.Empty : responseJson.Trim().Replace("\r", " ").Replace("\n", " ");
                // Line breaks are flattened so the log entry stays on one line, and the text is
                // capped at 500 characters. For example, a 401 with body "bad key" becomes
                // LastFailure "HTTP 401 bad key".
                if (detail.Length > 500)
                {
                    detail = detail.Substring(0, 500);
                }
                LastFailure = "HTTP " + ((int)response.StatusCode).ToString() + (detail.Length > 0 ? " " + detail : string.Empty);
                SimpleFileLogger.LogWarning("Grok Imagine did not return a picture. " + LastFailure);
                if (showDialog)
                {
                    // The patron sees only a generic message; the status and body go to the log
                    // above.
                    PrineZoMain.Instance.PromptForResponse("Image Generation Error", "The image service could not complete the request. Please try again later.", "Continue");
                }
                return null;
            }

            // Parsing throws on a success body that is not JSON. Generation catches that, while
            // edit lets it propagate.
            using var doc = JsonDocument.Parse(responseJson);
            var root = doc.RootElement;
            string imageUrl = null;
            // Two reply shapes are accepted: a data array whose first item carries url, or a url
            // at the top level. A first item without url throws from GetProperty.
            if (root.TryGetProperty("data", out var dataArray) && dataArray.GetArrayLength() > 0)
            {
                imageUrl = dataArray[0].GetProperty("url").GetString();
            }
            else if (root.TryGetProperty("url", out var directUrl))
            {
                imageUrl = directUrl.GetString();
            }

            if (string.IsNullOrWhiteSpace(imageUrl))
            {
                LastFailure = "The image service did not return a picture.";
                SimpleFileLogger.LogWarning("Grok Imagine did not return a picture. The response had no image URL.");
                if (showDialog)
                {
                    PrineZoMain.Instance.PromptForResponse("Image Generation Error", "No image was returned from the image service.", "Continue");
                }
                return null;
            }

            return imageUrl;
        }
    }
}
