/*
 * Models a Fade plan item, a solid black or white cover shown for a set number of seconds, as a
 * Choice value. Read and FromModel rebuild a Choice from stored JSON or a preview model, while
 * WriteJson, Write and Model store one back. Stored text always uses the invariant culture; shown
 * text uses the current culture. Seconds pass through TryParseSeconds, which falls back to 3
 * seconds whenever the text is blank or, in the readers, invalid. Helpers convert the choice to
 * paint colors, milliseconds, whole planned seconds and a swatch bitmap.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace PrineZo
{
    /// <summary>
    /// A Fade item is a title and one solid color (black or white), with a length in seconds.
    /// </summary>
    public static class WorshipFadeItem
    {
        /// <summary>
        /// The seconds range is 0.5 through 60 inclusive, with 3 used whenever nothing valid is
        /// given.
        /// </summary>
        public const decimal DefaultSeconds = 3m;
        public const decimal MinimumSeconds = 0.5m;
        public const decimal MaximumSeconds = 60m;

        public readonly record struct Choice(bool White, decimal Seconds)
        {
            // The Color and Key properties restate the stored black/white payload.
            public Color Color => White ? Color.White : Color.Black;

            /// <summary>
            /// The string constant is qualified because, inside the record, White names the bool
            /// property; Black is not shadowed.
            /// </summary>
            public string Key => White ? WorshipFadeItem.White : Black;

            /// <summary>The seconds value as whole milliseconds.</summary>
            public int Milliseconds => (int)Math.Round(Seconds * 1000m, MidpointRounding.AwayFromZero);
        }

        public const string Black = "black";
        public const string White = "white";
        /// <summary>
        /// Equals MaximumSeconds times 1000 and caps CoverLength.
        /// </summary>
        public const int MaximumMilliseconds = 60000;

        /// <summary>
        /// The default is black for 3 seconds.
        /// </summary>
        public static Choice Default => new Choice(false, DefaultSeconds);

        public static bool IsKind(string kind)
        {
            return WorshipItemKinds.Normalize(kind) == "fade";
        }

        public static bool IsKnownColor(string color)
        {
            string key = (color ?? string.Empty).Trim();
            return key.Equals(Black, StringComparison.OrdinalIgnoreCase)
                || key.Equals(White, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsWhite(string color)
        {
            // Null, blank or any unknown color reads as black.
            return (color ?? string.Empty).Trim().Equals(White, StringComparison.OrdinalIgnoreCase);
        }

        public static string ColorLabel(string color)
        {
            return Strings.Get(IsWhite(color) ? "Worship_FadeWhite" : "Worship_FadeBlack");
        }

        public static Color PaintColor(string color)
        {
            return IsWhite(color) ? Color.White : Color.Black;
        }

        /// <summary>Accept only the documented 0.5 through 60 second range.</summary>
        public static bool TryParseSeconds(string text, out decimal seconds)
        {
            seconds = DefaultSeconds;
            string typed = (text ?? string.Empty).Trim();
            // Blank text is accepted and keeps the 3-second default.
            if (typed.Length == 0)
            {
                return true;
            }
            // Invariant parsing without thousands separators is tried first so "1,5" is not read
            // as 15. In a culture with a decimal comma, the fallback then reads it as 1.5.
            if (!decimal.TryParse(typed, NumberStyles.Number & ~NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out decimal value)
                && !decimal.TryParse(typed, NumberStyles.Number, CultureInfo.CurrentCulture, out value))
            {
                return false;
            }
            // The range is checked before rounding, so 60.0004 is rejected rather than rounded to
            // 60.
            if (value < MinimumSeconds || value > MaximumSeconds)
            {
                return false;
            }

            // Kept to milliseconds: 2.3456 becomes 2.346.
            seconds = decimal.Round(value, 3, MidpointRounding.AwayFromZero);
            return true;
        }

        public static Choice Read(string json)
        {
            string color = WorshipItemCapture.Get(json, "color");
            string seconds = WorshipItemCapture.Get(json, "seconds");
            // Missing, malformed or out-of-range stored seconds fall back to 3 instead of failing
            // the read.
            if (!TryParseSeconds(seconds, out decimal value))
            {
                value = DefaultSeconds;
            }
            return new Choice(IsWhite(color), value);
        }

        public static Choice FromModel(WorshipPreviewModel model)
        {
            // Mode must be exactly "fade" (case-sensitive). Detail carries the seconds and Message
            // the color, matching what Model writes.
            if (model == null || !string.Equals(model.Mode, "fade", StringComparison.Ordinal))
            {
                return Default;
            }
            if (!TryParseSeconds(model.Detail, out decimal value))
            {
                value = DefaultSeconds;
            }
            return new Choice(IsWhite(model.Message), value);
        }

        /// <summary>Cover length in milliseconds: a non-positive value keeps the 800 ms default;
        /// a positive value is clamped to the 100 through 60,000 range.</summary>
        public static int CoverLength(int milliseconds)
        {
            // For example, 0 gives 800, 50 gives 100 and 90000 gives 60000.
            return milliseconds <= 0 ? 800 : Math.Clamp(milliseconds, 100, MaximumMilliseconds);
        }

        /// <summary>Timed-countdown segment seconds: the item's configured seconds rounded to the
        /// nearest whole second, at least one.</summary>
        public static int PlannedSeconds(decimal seconds)
        {
            // Midpoints round up: 2.5 becomes 3 and 0.5 becomes 1. The floor of one guards values
            // below 0.5.
            int whole = (int)Math.Round(seconds, MidpointRounding.AwayFromZero);
            return whole < 1 ? 1 : whole;
        }

        public static string CardTitle(WorshipPlanItem item)
        {
            return Title(Read(item?.ItemJson));
        }

        public static string Title(Choice choice)
        {
            // "0.###" drops trailing zeros, so 3.000 shows as "3" and 1.250 as "1.25".
            string seconds = choice.Seconds.ToString("0.###", CultureInfo.CurrentCulture);
            return string.Format(CultureInfo.CurrentCulture, Strings.Get("Worship_FadeCardTitle"), ColorLabel(choice.Key), seconds);
        }

        public static string WriteJson(Choice choice)
        {
            return System.Text.Json.JsonSerializer.Serialize(new System.Collections.Generic.Dictionary<string, string>(StringComparer.Ordinal)
            {
                ["kind"] = "fade",
                ["color"] = choice.Key,
                ["seconds"] = choice.Seconds.ToString("0.###", CultureInfo.InvariantCulture)
            });
        }

        /// <summary>
        /// Writes the same three keys as WriteJson into a caller's map, overwriting any existing
        /// values.
        /// </summary>
        public static void Write(System.Collections.Generic.IDictionary<string, string> map, Choice choice)
        {
            map["kind"] = "fade";
            map["color"] = choice.Key;
            map["seconds"] = choice.Seconds.ToString("0.###", CultureInfo.InvariantCulture);
        }

        public static WorshipPreviewModel Model(WorshipPlanItem item, string title)
        {
            Choice choice = Read(item.ItemJson);
            return new WorshipPreviewModel
            {
                Mode = "fade",
                Kind = "fade",
                Title = title ?? string.Empty,
                Message = choice.Key,
                Detail = choice.Seconds.ToString("0.###", CultureInfo.InvariantCulture)
            };
        }

        public static System.Drawing.Image Swatch(Color color, int width, int height)
        {
            // Each side is at least one pixel. The returned bitmap belongs to the caller, who
            // should dispose it.
            Bitmap bitmap = new Bitmap(Math.Max(1, width), Math.Max(1, height), System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(color);
            }
            return bitmap;
        }
    }
}
