/*
 * Estimates how many SMS segments a text takes. Count first prices every character against the
 * GSM-7 tables: a Basic character is one unit and an Extended character is two. If any character
 * is in neither table, it counts UTF-16 code units as UCS-2 instead. Segments then turns the units
 * into a count, using the single-message limit and the smaller per-part limit of a multipart
 * message.
 */
namespace PrineZo;

/// <summary>
/// Counts how many segments a follow-up text will take. Twilio still decides
/// the bill, so the count is a close estimate.
/// </summary>
public readonly struct SmsSegmentCount
{
    public SmsSegmentCount(int units, int singleSegmentLimit, int segments, bool gsm7)
    {
        Units = units;
        SingleSegmentLimit = singleSegmentLimit;
        Segments = segments;
        Gsm7 = gsm7;
    }

    public int Units { get; }
    public int SingleSegmentLimit { get; }
    public int Segments { get; }
    public bool Gsm7 { get; }

    public string Caption
    {
        get
        {
            string segmentWord = Segments == 1 ? "segment" : "segments";
            string encoding = Gsm7 ? "GSM-7" : "UCS-2";
            // For 161 GSM-7 units this reads "161/160 · 2 segments (GSM-7)", so Units can be
            // larger than the limit shown.
            return Units + "/" + SingleSegmentLimit + " · " + Segments + " " + segmentWord + " (" + encoding + ")";
        }
    }
}

public static class SmsSegmentCounter
{
    private const string Basic =
        "@£$¥èéùìòÇ\nØø\rÅåΔ_ΦΓΛΩΠΨΣΘΞ\u001BÆæßÉ !\"#¤%&'()*+,-./0123456789:;<=>?¡ABCDEFGHIJKLMNOPQRSTUVWXYZÄÖÑÜ§¿abcdefghijklmnopqrstuvwxyzäöñüà";

    private const string Extended = "^{}\\[~]|€";

    public static SmsSegmentCount Count(string? text)
    {
        string value = text ?? string.Empty;
        if (TryGsmUnits(value, out int units))
        {
            // Above 160 units each part carries 153, so 306 units give 2 segments and 307 give 3.
            return new SmsSegmentCount(units, 160, Segments(units, 160, 153), true);
        }

        // Length counts UTF-16 code units, so a character outside the Basic Multilingual Plane
        // counts as 2.
        int unicode = value.Length;
        return new SmsSegmentCount(unicode, 70, Segments(unicode, 70, 67), false);
    }

    private static bool TryGsmUnits(string value, out int units)
    {
        units = 0;
        foreach (char character in value)
        {
            if (Basic.Contains(character))
            {
                units++;
            }
            else if (Extended.Contains(character))
            {
                units += 2;
            }
            else
            {
                units = 0;
                return false;
            }
        }

        return true;
    }

    private static int Segments(int units, int single, int multi)
    {
        // Null or empty text arrives here as 0 units and gives 0 segments.
        if (units <= 0)
        {
            return 0;
        }

        if (units <= single)
        {
            return 1;
        }

        // Ceiling division: for 161 units at 153 per part, (161 + 152) / 153 = 2.
        return (units + multi - 1) / multi;
    }
}
