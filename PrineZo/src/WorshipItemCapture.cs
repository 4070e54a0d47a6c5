/*
 * Turns a plan run card's field values into a WorshipCaptured record of duration, title and
 * property JSON. TryRead reads the controls through three delegates keyed by control name. It
 * parses the duration, then fills a "kind"-first string map with the fields that kind uses.
 * Kind-specific checks, such as https-only web addresses and fade color and seconds, stop the
 * capture with a resource error key. Get reads one value back out of stored JSON, and MayUse
 * decides whether a media license allows use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace PrineZo
{
    /// <summary>
    /// Builds an item's stored properties from the run card's fields using the persisted
    /// catalog Field names, so the same code serves built-in and custom types.
    /// </summary>
    public sealed class WorshipCaptured
    {
        /// <summary>
        /// Zero when the duration field is blank. For a Fade it holds the planned whole seconds.
        /// </summary>
        public int DurationSeconds { get; set; }
        public string Title { get; set; } = string.Empty;
        /// <summary>
        /// Left empty when the capture had nothing worth storing.
        /// </summary>
        public string Json { get; set; } = string.Empty;
    }

    public static class WorshipItemCapture
    {
        /// <summary>
        /// Only media with a known license that permits use may be used. An empty or Unknown
        /// license is refused, so content is forbidden by default.
        /// </summary>
        public static bool MayUse(MediaRights rights)
        {
            string license = (rights?.License ?? string.Empty).Trim();
            if (license.Length == 0 || string.Equals(license, "Unknown", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            // The match is trimmed and case-insensitive. Any other license text, such as "Rented",
            // is refused as well.
            return string.Equals(license, "Church-owned", StringComparison.OrdinalIgnoreCase)
                || string.Equals(license, "Church owned", StringComparison.OrdinalIgnoreCase)
                || string.Equals(license, "Permission given", StringComparison.OrdinalIgnoreCase)
                || string.Equals(license, "Licensed", StringComparison.OrdinalIgnoreCase)
                || string.Equals(license, "Public domain", StringComparison.OrdinalIgnoreCase)
                || string.Equals(license, "Creative Commons", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Expects a flat object of string values; keys are matched case-sensitively. Malformed
        /// JSON, a non-string value, a missing key or a null value all give an empty string.
        /// </summary>
        public static string Get(string json, string key)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return string.Empty;
            }
            try
            {
                Dictionary<string, string> values = JsonSerializer.Deserialize<Dictionary<string, string>>(json);
                return values != null && values.TryGetValue(key, out string value) ? value ?? string.Empty : string.Empty;
            }
            catch (JsonException)
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// The text delegate is expected to return a non-null string, since lengths are read from
        /// its results directly. The two out values are always set: an empty error key on success,
        /// a resource key on failure.
        /// </summary>
        public static bool TryRead(Func<string, string> text, Func<string, bool> check,
            Func<string, string> combo, string kind, out WorshipCaptured captured, out string errorKey)
        {
            captured = new WorshipCaptured();
            errorKey = string.Empty;
            string type = WorshipItemKinds.Normalize(kind);

            int seconds = 0;
            // Fade skips the typed duration because its duration comes from its seconds further
            // down.
            if (type != "fade" && !TryDuration(text("TextDuration"), out seconds, out errorKey))
            {
                return false;
            }
            captured.DurationSeconds = seconds;

            // The map always starts with "kind", so a count above one means at least one real
            // value was captured.
            Dictionary<string, string> map = new Dictionary<string, string> { ["kind"] = type };
            void Put(string key, string box)
            {
                string v = text(box);
                // Blank fields leave their key out of the map; values are stored as typed, without
                // trimming.
                if (v.Length > 0)
                {
                    map[key] = v;
                }
            }

            Put("file", "TextFilePath");

            switch (type)
            {
                case "scripture":
                    Put("translation", "TextTranslation");
                    break;
                case "powerpoint":
                    Put("startSlide", "TextSlideStart");
                    // Check boxes are always written as "true" or "false", present whether ticked
                    // or not.
                    map["loop"] = check("CheckSlideLoop") ? "true" : "false";
                    break;
                case "text":
                    Put("heading", "TextSlideHeading");
                    Put("body", "TextSlideBody");
                    captured.Title = text("TextSlideHeading");
                    break;
                case "image":
                    Put("seconds", "TextImageSeconds");
                    break;
                case "pdf":
                    Put("pages", "TextPdfPages");
                    break;
                case "audio":
                    map["overSlides"] = check("CheckAudioOver") ? "true" : "false";
                    break;
                case "webpage":
                    string url = text("TextWebUrl");
                    if (url.Length > 0 && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                    {
                        errorKey = "Worship_WebHttps";
                        return false;
                    }
                    map["url"] = url;
                    map["refresh"] = check("CheckWebRefresh") ? "true" : "false";
                    captured.Title = url;
                    break;
                case "camera":
                    Put("source", "TextCameraSource");
                    string sourceType = combo("ComboCameraType");
                    if (sourceType.Length > 0)
                    {
                        map["sourceType"] = sourceType;
                    }
                    map["audio"] = check("CheckCameraAudio") ? "true" : "false";
                    captured.Title = text("TextCameraSource");
                    break;
                case "countdown":
                    Put("until", "TextCountdown");
                    Put("message", "TextCountdownMessage");
                    captured.Title = text("TextCountdown");
                    break;
                case "message":
                    Put("text", "TextMessage");
                    Put("seconds", "TextMessageSeconds");
                    captured.Title = text("TextMessage");
                    break;
                case "header":
                    captured.Title = text("TextHeaderHeading");
                    break;
                case "placeholder":
                    Put("what", "TextPlaceholderWhat");
                    Put("who", "TextPlaceholderWho");
                    captured.Title = text("TextPlaceholderWhat");
                    break;
                case "moment":
                    Put("name", "TextMomentName");
                    Put("description", "TextMomentDescription");
                    captured.Title = text("TextMomentName");
                    break;
                case "fade":
                    if (!TryFade(text("NumericFadeSeconds"), combo("ComboFadeColor"), out WorshipFadeItem.Choice fade, out errorKey))
                    {
                        return false;
                    }
                    // Write stores color and seconds in the invariant form that
                    // WorshipFadeItem.Read expects.
                    WorshipFadeItem.Write(map, fade);
                    captured.Title = WorshipFadeItem.Title(fade);
                    // The service plan's timed-service segment for a Fade is its seconds,
                    // rounded to whole seconds (1 through 60 by the field's own range).
                    captured.DurationSeconds = WorshipFadeItem.PlannedSeconds(fade.Seconds);
                    break;
            }

            // A header row with no file has only "kind", so its Json stays empty even though its
            // title was taken.
            bool useful = map.Count > 1;
            if (!useful && (type == "powerpoint" || type == "audio" || type == "webpage" || type == "camera" || type == "fade"))
            {
                useful = true;
            }
            if (useful)
            {
                captured.Json = JsonSerializer.Serialize(map);
            }
            return true;
        }

        public static bool TryParseDuration(string text, out int seconds, out string errorKey)
        {
            return TryDuration(text ?? string.Empty, out seconds, out errorKey);
        }

        private static bool TryFade(string secondsText, string colorText, out WorshipFadeItem.Choice choice, out string errorKey)
        {
            choice = WorshipFadeItem.Default;
            errorKey = string.Empty;

            // A blank color means black; anything other than black or white is an error.
            string color = (colorText ?? string.Empty).Trim();
            if (color.Length == 0)
            {
                color = WorshipFadeItem.Black;
            }
            if (!WorshipFadeItem.IsKnownColor(color))
            {
                errorKey = "Worship_FadeColor";
                return false;
            }

            // Blank seconds give the 3-second default, while unparsable or out-of-range text is an
            // error.
            if (!WorshipFadeItem.TryParseSeconds(secondsText, out decimal seconds))
            {
                errorKey = "Worship_FadeSeconds";
                return false;
            }

            choice = new WorshipFadeItem.Choice(WorshipFadeItem.IsWhite(color), seconds);
            return true;
        }

        private static bool TryDuration(string text, out int seconds, out string errorKey)
        {
            seconds = 0;
            errorKey = string.Empty;
            // A blank duration is valid and means zero seconds.
            string typed = (text ?? string.Empty).Trim();
            if (typed.Length == 0)
            {
                return true;
            }

            int colon = typed.IndexOf(':');
            if (colon < 0)
            {
                // NumberStyles.None allows digits only: "90" gives 90, while "-1", "+5" or a value
                // too large for int is a format error.
                if (int.TryParse(typed, NumberStyles.None, CultureInfo.InvariantCulture, out int plain) && plain >= 0)
                {
                    seconds = plain;
                    return true;
                }
                errorKey = "Worship_DurationFormat";
                return false;
            }

            // Only the first colon splits the text: "2:05" gives 125, "1:60" is rejected, and
            // "1:2:3" fails because "2:3" is not a number.
            if (!int.TryParse(typed.Substring(0, colon), NumberStyles.None, CultureInfo.InvariantCulture, out int minutes)
                || !int.TryParse(typed.Substring(colon + 1), NumberStyles.None, CultureInfo.InvariantCulture, out int rest)
                || minutes < 0 || rest < 0 || rest >= 60)
            {
                errorKey = "Worship_DurationFormat";
                return false;
            }

            seconds = (minutes * 60) + rest;
            return true;
        }
    }
}
