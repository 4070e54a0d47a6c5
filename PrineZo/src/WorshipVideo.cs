using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// The video on a plan line: where it comes from (library, unc, licensed, phone, usb, live,
    /// stream, download), the file or link, its licence note, trims, and whether it is on this PC.
    /// Stored on the line as video_json.
    /// </summary>
    public sealed class WorshipVideo
    {
        public string Source { get; set; } = string.Empty;
        public string Reference { get; set; } = string.Empty;
        public string LicenseNote { get; set; } = string.Empty;
        /// <summary>ready, missing, downloading or link.</summary>
        public string Status { get; set; } = string.Empty;
        /// <summary>What the team does when the video cannot play: a Worship_ string key or plain text.</summary>
        public string Fallback { get; set; } = string.Empty;
        public int Percent { get; set; }
        public long Bytes { get; set; }
        public int? TrimStartSeconds { get; set; }
        public int? TrimEndSeconds { get; set; }
        public bool Autoplay { get; set; } = true;

        static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            PropertyNameCaseInsensitive = true
        };

        /// <summary>A copy of the video; without <paramref name="keepStatus"/> the copy starts as not yet on this PC.</summary>
        public WorshipVideo Copy(bool keepStatus)
        {
            return new WorshipVideo
            {
                Source = Source,
                Reference = Reference,
                LicenseNote = LicenseNote,
                Status = keepStatus ? Status : string.Empty,
                Fallback = Fallback,
                Percent = keepStatus ? Percent : 0,
                Bytes = keepStatus ? Bytes : 0,
                TrimStartSeconds = TrimStartSeconds,
                TrimEndSeconds = TrimEndSeconds,
                Autoplay = Autoplay
            };
        }

        /// <summary>The stored form; empty for no video.</summary>
        public static string ToJson(WorshipVideo video)
        {
            return video == null ? string.Empty : JsonSerializer.Serialize(video, JsonOptions);
        }

        /// <summary>
        /// Reads a stored video. Null for empty text, text that is not JSON, and a JSON object that
        /// does not describe a video (a flat field map has neither a source nor a reference).
        /// </summary>
        public static WorshipVideo FromJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    if (document.RootElement.ValueKind != JsonValueKind.Object) return null;
                    bool video = false;
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        if (string.Equals(property.Name, "source", StringComparison.OrdinalIgnoreCase)
                            || string.Equals(property.Name, "reference", StringComparison.OrdinalIgnoreCase))
                        {
                            video = true;
                        }
                    }
                    if (!video) return null;
                }
                WorshipVideo result = JsonSerializer.Deserialize<WorshipVideo>(json, JsonOptions);
                if (result == null) return null;
                result.Source = result.Source ?? string.Empty;
                result.Reference = result.Reference ?? string.Empty;
                result.LicenseNote = result.LicenseNote ?? string.Empty;
                result.Status = result.Status ?? string.Empty;
                result.Fallback = result.Fallback ?? string.Empty;
                return result;
            }
            catch (JsonException)
            {
                return null;
            }
        }
    }

    /// <summary>The rules for a plan video: what a typed link describes, its state, and how it is packed.</summary>
    public static class WorshipVideoRules
    {
        static readonly HashSet<string> VideoExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".mp4", ".m4v", ".mov", ".wmv", ".avi", ".mkv", ".webm"
        };

        /// <summary>True when the path (or link) ends in a video file's extension.</summary>
        public static bool IsVideoFile(string path)
        {
            if (string.IsNullOrWhiteSpace(path)) return false;
            string value = path.Trim();
            if (IsWebLink(value) && Uri.TryCreate(value, UriKind.Absolute, out Uri uri))
            {
                value = uri.AbsolutePath;
            }
            try
            {
                return VideoExtensions.Contains(Path.GetExtension(value));
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>True for a web page that plays a video (not a link straight to a video file).</summary>
        public static bool IsStreamPage(string reference)
        {
            string value = (reference ?? string.Empty).Trim();
            return IsWebLink(value) && !IsVideoFile(value);
        }

        /// <summary>
        /// Whether the video starts by itself when its slide is shown. On unless the line says
        /// otherwise, in its field map ("autoplay") or on its video.
        /// </summary>
        public static bool StartsOnShow(WorshipPlanItem item)
        {
            if (item == null) return true;
            if (!string.IsNullOrWhiteSpace(item.ItemJson) && WorshipVideo.FromJson(item.ItemJson) == null)
            {
                try
                {
                    using (JsonDocument document = JsonDocument.Parse(item.ItemJson))
                    {
                        if (document.RootElement.ValueKind == JsonValueKind.Object
                            && document.RootElement.TryGetProperty("autoplay", out JsonElement value)
                            && value.ValueKind == JsonValueKind.String)
                        {
                            return !string.Equals(value.GetString(), "false", StringComparison.OrdinalIgnoreCase);
                        }
                    }
                }
                catch (JsonException)
                {
                }
            }
            return item.Video?.Autoplay ?? true;
        }

        /// <summary>
        /// Describes the video a typed link or path names. A web link with permission may be
        /// downloaded; without it the link is only shown. Null when nothing was typed.
        /// </summary>
        public static WorshipVideo Describe(string link, bool permission, string license)
        {
            string reference = (link ?? string.Empty).Trim();
            if (reference.Length == 0) return null;
            string source;
            if (IsWebLink(reference))
            {
                source = permission ? "download" : "stream";
            }
            else
            {
                source = reference.StartsWith(@"\\", StringComparison.Ordinal) ? "unc" : "library";
            }
            return new WorshipVideo
            {
                Source = source,
                Reference = reference,
                LicenseNote = (license ?? string.Empty).Trim()
            };
        }

        /// <summary>
        /// The state a video is in: live and files on this PC are ready; a file that is not here is
        /// missing; a web link is downloading while a permitted download runs, else link only.
        /// The video passed in is not changed.
        /// </summary>
        public static WorshipVideo DecideStatus(WorshipVideo video, bool downloaded, bool downloadFailed, bool mayDownload)
        {
            WorshipVideo result = video == null ? new WorshipVideo() : video.Copy(true);
            string source = result.Source ?? string.Empty;
            string reference = (result.Reference ?? string.Empty).Trim();
            if (source == "live")
            {
                result.Status = "ready";
            }
            else if (source == "usb")
            {
                result.Status = "missing";
            }
            else if (IsWebLink(reference))
            {
                if (downloaded)
                {
                    result.Status = "ready";
                }
                else if (source == "stream" || downloadFailed || !mayDownload)
                {
                    result.Status = "link";
                }
                else
                {
                    result.Status = "downloading";
                }
            }
            else
            {
                bool exists = false;
                try { exists = reference.Length > 0 && File.Exists(reference); } catch (Exception) { }
                result.Status = exists || downloaded ? "ready" : "missing";
            }
            if (result.Status != "downloading") result.Percent = 0;
            return result;
        }

        /// <summary>A video is copied into the service package only when the church asks for it and it fits the cap (MB).</summary>
        public static bool IncludeFileInPackage(bool uploadVideos, int capMb, long bytes)
        {
            if (!uploadVideos || bytes <= 0) return false;
            long cap = (capMb > 0 ? capMb : 500) * 1024L * 1024L;
            return bytes <= cap;
        }

        /// <summary>The packed file's name: the line's position, its title, and the file's own extension ("03 Welcome video.mp4").</summary>
        public static string FileName(int order, string title, string path)
        {
            string extension = string.Empty;
            try { extension = Path.GetExtension(path ?? string.Empty); } catch (ArgumentException) { }
            string name = (title ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                try { name = Path.GetFileNameWithoutExtension(path ?? string.Empty); } catch (ArgumentException) { }
            }
            if (name.Length == 0) name = "Video";
            var clean = new StringBuilder(name.Length);
            char[] invalid = Path.GetInvalidFileNameChars();
            foreach (char c in name)
            {
                clean.Append(Array.IndexOf(invalid, c) >= 0 || c == ':' || c == '*' || c == '?' || c == '"' || c == '<' || c == '>' || c == '|' || c == '\\' || c == '/' ? '_' : c);
            }
            return Math.Max(1, order).ToString("D2", CultureInfo.InvariantCulture) + " " + clean.ToString().Trim() + extension;
        }

        static bool IsWebLink(string value)
        {
            return value.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
        }
    }
}
