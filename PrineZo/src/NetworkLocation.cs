/*
 * Turns free-form coordinate text into a latitude and longitude, flags coordinate pairs that
 * should count as no real place, and picks a map zoom level from a bounding box.
 * TryParseCoordinates checks and normalises the text and splits it into two halves. It hands each
 * half to TryPart, which adds up degree, minute and second fields and reads any hemisphere letter.
 * The caller then puts the halves in latitude-longitude order and range-checks them, while
 * IsNoPlace and ZoomFor are independent pure functions.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace PrineZo;

/// <summary>
/// Location helpers: coordinate parsing, placeholder-location detection and map zoom.
/// </summary>
public static class NetworkLocation
{
    public const double HomeLatitude = 34.17;
    public const double HomeLongitude = -83.68;
    public const int HomeZoom = 10;

    // Unit marks that appear as spacing between DMS parts, never as direction tokens.
    private const string Marks = "°º˚′″’”'\"";

    private static readonly Regex Allowed = new(@"^[\s0-9.,;+\-NSEW" + Marks + "]+$", RegexOptions.CultureInvariant);
    private static readonly Regex MarkChars = new("[" + Marks + "]", RegexOptions.CultureInvariant);
    private static readonly Regex Number = new(@"^\d+(\.\d+)?$", RegexOptions.CultureInvariant);
    /// <summary>
    /// Splits where a leading hemisphere letter is later followed by another, e.g. "N 34 W 83"
    /// gives "N 34" and "W 83".
    /// </summary>
    private static readonly Regex HemisphereFirst = new(@"^([NSEW][^NSEW]*?)\s*([NSEW].*)$", RegexOptions.CultureInvariant);
    /// <summary>
    /// Takes everything up to the first hemisphere letter after a digit, e.g. "34.1N 83.6W" gives
    /// "34.1N" and "83.6W".
    /// </summary>
    private static readonly Regex HemisphereAfter = new(@"^(.*?\d[^NSEW]*[NSEW])\s*(.+)$", RegexOptions.CultureInvariant);

    /// <summary>
    /// Parses an unsigned, signed, decimal, DM, or DMS coordinate pair.
    /// Comma/semicolon pairs split at the separator; other inputs split at a hemisphere
    /// letter or in half.
    /// </summary>
    public static bool TryParseCoordinates(string? text, out double latitude, out double longitude)
    {
        latitude = 0.0;
        longitude = 0.0;

        // Upper-casing lets lowercase hemisphere letters pass the Allowed check and the later
        // letter tests.
        var source = (text ?? string.Empty).ToUpperInvariant().Trim();
        if (source.Length == 0 || !Allowed.IsMatch(source) || !source.Any(char.IsDigit))
        {
            return false;
        }

        // Marks become spaces, so "34°10'" reads as the fields "34 10".
        source = MarkChars.Replace(source, " ");
        string first;
        string second;
        if (source.IndexOfAny(new[] { ',', ';' }) >= 0)
        {
            // The text must have exactly one comma or semicolon, so "1,2,3" gives three parts and
            // fails.
            var parts = source.Split(',', ';');
            if (parts.Length != 2)
            {
                return false;
            }

            first = parts[0];
            second = parts[1];
        }
        else
        {
            var trimmed = source.Trim();
            var hemisphereFirst = HemisphereFirst.Match(trimmed);
            var match = hemisphereFirst.Success ? hemisphereFirst : HemisphereAfter.Match(trimmed);
            if (match.Success)
            {
                first = match.Groups[1].Value;
                second = match.Groups[2].Value;
            }
            else
            {
                // With no letters to split at, the whitespace fields are halved, e.g. "34 10 83
                // 40" gives "34 10" and "83 40"; an odd count or more than six fields cannot form
                // two halves of up to three fields.
                var parts = trimmed.Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length % 2 != 0 || parts.Length > 6)
                {
                    return false;
                }

                first = string.Join(" ", parts.Take(parts.Length / 2));
                second = string.Join(" ", parts.Skip(parts.Length / 2));
            }
        }

        if (!TryPart(first, out var v1, out var h1) || !TryPart(second, out var v2, out var h2))
        {
            return false;
        }

        // Swaps the halves so latitude comes first, e.g. "83W 34N" is reordered to 34, then -83.
        if (h1 is 'E' or 'W' || h2 is 'N' or 'S')
        {
            (v1, v2) = (v2, v1);
            (h1, h2) = (h2, h1);
        }

        // After the swap, two halves on the same axis, such as N and S, fail here.
        if (h1 is not ('\0' or 'N' or 'S') || h2 is not ('\0' or 'E' or 'W'))
        {
            return false;
        }

        if (Math.Abs(v1) > 90.0 || Math.Abs(v2) > 180.0)
        {
            return false;
        }

        latitude = v1;
        longitude = v2;
        return true;
    }

    private static bool TryPart(string raw, out double value, out char hemisphere)
    {
        value = 0.0;
        var h = '\0';
        // If a half has several hemisphere letters, the last one is kept.
        var cleaned = new string(raw.Select(c =>
        {
            if ("ENSW".Contains(c))
            {
                h = c;
                return ' ';
            }

            return c;
        }).ToArray());
        hemisphere = h;
        // A minus anywhere in the half makes it negative, and both signs then act only as field
        // separators.
        var hadMinus = cleaned.Contains('-');
        var bits = cleaned.Replace('+', ' ').Replace('-', ' ').Split(null as char[], StringSplitOptions.RemoveEmptyEntries);
        if (bits.Length is < 1 or > 3)
        {
            return false;
        }

        var total = 0.0;
        for (var i = 0; i < bits.Length; i++)
        {
            if (!Number.IsMatch(bits[i]))
            {
                return false;
            }

            var bit = double.Parse(bits[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            // Minutes and seconds must be below 60, and only the last field may carry a fraction:
            // "34.5 10" fails while "34 10.5" passes.
            if ((i > 0 && bit >= 60.0) || (i < bits.Length - 1 && bits[i].Contains('.')))
            {
                return false;
            }

            // For "34 10 30" this adds 34 + 10/60 + 30/3600 = 34.175.
            total += bit / Math.Pow(60.0, i);
        }

        // S or W always gives a negative value, so "34S" and "-34S" both give -34.
        if (h is 'S' or 'W')
        {
            total = -Math.Abs(total);
        }
        else if (hadMinus)
        {
            total = -total;
        }

        value = total;
        return true;
    }

    public static bool IsNoPlace(double latitude, double longitude)
    {
        // Non-finite values, out-of-range values, and points within 0.0001 degrees of (0, 0) all
        // count as no place.
        if (!double.IsFinite(latitude) || !double.IsFinite(longitude)
            || Math.Abs(latitude) > 90.0 || Math.Abs(longitude) > 180.0
            || (Math.Abs(latitude) < 0.0001 && Math.Abs(longitude) < 0.0001))
        {
            return true;
        }

        double[,] defaults =
        {
            { 39.8283, -98.5795 },
            { 39.5, -98.35 },
            { 37.0902, -95.7129 },
            { 38.0, -97.0 },
            { 39.76, -98.5 }
        };

        // A point within 0.02 degrees of any pair in the table also counts as no place.
        for (var i = 0; i < defaults.GetLength(0); i++)
        {
            if (Math.Abs(latitude - defaults[i, 0]) < 0.02 && Math.Abs(longitude - defaults[i, 1]) < 0.02)
            {
                return true;
            }
        }

        return false;
    }

    public static int ZoomFor(double south, double north, double west, double east, int minZoom, int maxZoom)
    {
        // The span has a floor of 0.0005 degrees, so a zero-size box still gives a finite result
        // of floor(log2(720000)) = 19 before clamping.
        var span = Math.Max(Math.Max(Math.Abs(north - south), Math.Abs(east - west)), 0.0005);
        // For a 1-degree span, log2(360) is about 8.49, so the zoom is 8.
        var zoom = (int)Math.Floor(Math.Log2(360.0 / span));
        return Math.Clamp(zoom, minZoom, maxZoom);
    }
}
