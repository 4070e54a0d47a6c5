using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PrineZo
{
    /// <summary>One image result of a web search: its title and the address of the full picture.</summary>
    public sealed class MediaSearchHit
    {
        public string Title { get; init; } = string.Empty;
        public string ImageUrl { get; init; } = string.Empty;
        public string PageUrl { get; init; } = string.Empty;
    }

    /// <summary>Google image search answers for the Media Library web search, and the picture download.</summary>
    public static class MediaImageSearch
    {
        /// <summary>Largest picture taken from the web (25 MB).</summary>
        public const long MaxBytes = 25L * 1024 * 1024;

        /// <summary>A search needs both the key and the engine id.</summary>
        public static bool CanSearch(string key, string engine)
            => !string.IsNullOrWhiteSpace(key) && !string.IsNullOrWhiteSpace(engine);

        /// <summary>Reads the image hits of a custom search answer; false with a message for staff when there are none.</summary>
        public static bool TryParseHits(string body, out List<MediaSearchHit> hits, out string help)
        {
            hits = new List<MediaSearchHit>();
            help = string.Empty;
            try
            {
                using JsonDocument document = JsonDocument.Parse(body ?? string.Empty);
                JsonElement root = document.RootElement;
                if (root.TryGetProperty("error", out JsonElement error))
                {
                    string message = error.ValueKind == JsonValueKind.Object && error.TryGetProperty("message", out JsonElement m)
                        ? m.GetString() ?? string.Empty : string.Empty;
                    help = "Image search refused the request. " + message;
                    return false;
                }
                if (root.TryGetProperty("items", out JsonElement items) && items.ValueKind == JsonValueKind.Array)
                {
                    foreach (JsonElement item in items.EnumerateArray())
                    {
                        string link = Text(item, "link");
                        if (!Uri.TryCreate(link, UriKind.Absolute, out Uri uri)
                            || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp)) continue;
                        string page = item.TryGetProperty("image", out JsonElement image) ? Text(image, "contextLink") : string.Empty;
                        string title = Text(item, "title");
                        hits.Add(new MediaSearchHit { Title = title.Length > 0 ? title : link, ImageUrl = link, PageUrl = page });
                    }
                }
            }
            catch (JsonException)
            {
                help = "Image search sent an answer that could not be read. Paste an image address instead.";
                return false;
            }
            if (hits.Count == 0)
            {
                help = "Image search found no pictures. Try other words or paste an image address.";
                return false;
            }
            return true;
        }

        /// <summary>Downloads one picture; the error is empty when the download worked.</summary>
        public static async Task<(byte[] Bytes, string MimeType, string Error)> DownloadAsync(string address, CancellationToken cancel)
        {
            if (!Uri.TryCreate((address ?? string.Empty).Trim(), UriKind.Absolute, out Uri uri)
                || (uri.Scheme != Uri.UriSchemeHttps && uri.Scheme != Uri.UriSchemeHttp))
            {
                return (Array.Empty<byte>(), string.Empty, "The image address is not a web address.");
            }
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
                using HttpResponseMessage response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancel);
                if (!response.IsSuccessStatusCode)
                {
                    return (Array.Empty<byte>(), string.Empty, "The picture could not be downloaded (" + (int)response.StatusCode + ").");
                }
                string mime = response.Content.Headers.ContentType?.MediaType ?? string.Empty;
                if (mime.Length > 0 && !mime.StartsWith("image/", StringComparison.OrdinalIgnoreCase))
                {
                    return (Array.Empty<byte>(), mime, "That address is not a picture.");
                }
                long? length = response.Content.Headers.ContentLength;
                if (length.HasValue && length.Value > MaxBytes)
                {
                    return (Array.Empty<byte>(), mime, "The picture is too large.");
                }
                byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                if (bytes.Length == 0) return (bytes, mime, "The picture was empty.");
                if (bytes.Length > MaxBytes) return (Array.Empty<byte>(), mime, "The picture is too large.");
                return (bytes, mime, string.Empty);
            }
            catch (Exception ex) when (ex is HttpRequestException || ex is TaskCanceledException || ex is IOException)
            {
                return (Array.Empty<byte>(), string.Empty, "The picture could not be downloaded. " + ex.Message);
            }
        }

        static string Text(JsonElement element, string name)
            => element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out JsonElement value)
               && value.ValueKind == JsonValueKind.String ? (value.GetString() ?? string.Empty).Trim() : string.Empty;
    }

    /// <summary>This PC's search key and engine id, kept sealed to the Windows account.</summary>
    public static class MediaSearchSettings
    {
        static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LorleVel", "media-search.bin");

        public static void Read(out string key, out string engine)
        {
            key = string.Empty;
            engine = string.Empty;
            try
            {
                if (!File.Exists(FilePath)) return;
                byte[] plain = ProtectedData.Unprotect(File.ReadAllBytes(FilePath), null, DataProtectionScope.CurrentUser);
                string[] parts = Encoding.UTF8.GetString(plain).Split('\n');
                key = parts.Length > 0 ? parts[0] : string.Empty;
                engine = parts.Length > 1 ? parts[1] : string.Empty;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is CryptographicException)
            {
                SimpleFileLogger.LogWarning("The saved image search settings could not be read. " + ex.Message);
            }
        }

        public static void Save(string key, string engine)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                byte[] plain = Encoding.UTF8.GetBytes((key ?? string.Empty).Trim() + "\n" + (engine ?? string.Empty).Trim());
                File.WriteAllBytes(FilePath, ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is CryptographicException)
            {
                SimpleFileLogger.LogWarning("The image search settings could not be saved. " + ex.Message);
            }
        }
    }
}
