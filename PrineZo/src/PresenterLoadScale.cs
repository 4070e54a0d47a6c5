using System;
using System.Drawing;
using System.Globalization;

namespace PrineZo;

/// <summary>One reading for the presenter's load panel. Known false keeps the em dash.</summary>
public readonly struct PresenterLoadReading
{
    public bool CpuKnown { get; init; }
    public int CpuPercent { get; init; }
    public bool MemoryKnown { get; init; }
    public int MemoryPercent { get; init; }
    public long MemoryUsedBytes { get; init; }
    public long MemoryTotalBytes { get; init; }
    public bool GraphicsKnown { get; init; }
    public int GraphicsPercent { get; init; }
    public bool VideoKnown { get; init; }
    /// <summary>Negative when unknown; the byte line is omitted rather than faked.</summary>
    public long VideoUsedBytes { get; init; }
    public long VideoTotalBytes { get; init; }
}

/// <summary>
/// Turns sampled numbers into the bar's percent and band. The graphics
/// reading uses 3D and VideoDecode only; it warns at 70% and alarms at 90%.
/// </summary>
public static class PresenterLoadScale
{
    public const int YellowAt = 70;
    public const int RedAt = 90;

    /// <summary>
    /// NaN, infinity and values at or below zero give 0. Values of 100 and up give 100, and
    /// anything between rounds, for example 69.5 gives 70.
    /// </summary>
    public static int Clamp(float value)
    {
        if (float.IsNaN(value) || float.IsInfinity(value) || value <= 0f)
        {
            return 0;
        }
        return value >= 100f ? 100 : (int)Math.Round(value);
    }

    /// <summary>
    /// The bands are 0 to 69 Normal, 70 to 89 Yellow, and 90 and up Red.
    /// </summary>
    public static PresenterLoadBand Band(int percent)
    {
        if (percent >= RedAt)
        {
            return PresenterLoadBand.Red;
        }
        return percent >= YellowAt ? PresenterLoadBand.Yellow : PresenterLoadBand.Normal;
    }

    public static Color Fill(PresenterLoadBand band) =>
        band switch
        {
            PresenterLoadBand.Red => Color.FromArgb(220, 38, 38),
            PresenterLoadBand.Yellow => Color.FromArgb(255, 210, 63),
            _ => Color.FromArgb(29, 78, 216),
        };

    /// <summary>Yellow needs dark ink to stay legible; blue and red keep white.</summary>
    public static Color Ink(PresenterLoadBand band) =>
        band == PresenterLoadBand.Yellow ? Color.Black : Color.White;

    public static string PercentText(bool known, int percent) =>
        known ? Clamp(percent).ToString(CultureInfo.CurrentCulture) + "%"
              : Strings.Get("Presenter_LoadUnknown");

    /// <summary>
    /// A negative used value means unknown and gives an empty line. A total of zero or less shows
    /// only the used figure.
    /// </summary>
    public static string ByteLine(long used, long total)
    {
        if (used < 0)
        {
            return string.Empty;
        }
        return total <= 0
            ? GbNumber(used) + " GB"
            : GbNumber(used) + "/" + GbNumber(total) + " GB";
    }

    /// <summary>Engine percent from the 3D and VideoDecode engines; null when none were named.</summary>
    public static int? EngineLoad(bool has3d, float sum3d, bool hasDecode, float sumDecode)
    {
        // With no matching engine counters there is no graphics reading, as opposed to a reading
        // of 0%.
        if (!has3d && !hasDecode)
        {
            return null;
        }
        // Takes the larger of the 3D and decode sums rather than adding them, so the two engines
        // never stack above either one's load.
        var peak = has3d ? sum3d : 0f;
        if (hasDecode && sumDecode > peak)
        {
            peak = sumDecode;
        }
        return Clamp(peak);
    }

    /// <summary>
    /// The engine type after the last "engtype_" in a GPU Engine instance name, or empty.
    /// Instances look like "pid_3072_luid_0x…_phys_0_engtype_3D".
    /// </summary>
    public static string EngineKind(string instanceName)
    {
        if (string.IsNullOrEmpty(instanceName))
        {
            return string.Empty;
        }
        const string marker = "engtype_";
        // LastIndexOf is used so the text after the final marker is taken, and the match ignores
        // case.
        var at = instanceName.LastIndexOf(marker, StringComparison.OrdinalIgnoreCase);
        return at < 0 ? string.Empty : instanceName.Substring(at + marker.Length);
    }

    public static bool IsGraphicsEngine(string kind) =>
        string.Equals(kind, "3D", StringComparison.OrdinalIgnoreCase)
        || string.Equals(kind, "VideoDecode", StringComparison.OrdinalIgnoreCase);

    /// <summary>One decimal under 10 GB, whole above.</summary>
    public static string GbNumber(long bytes)
    {
        // Bytes are divided by 2^30 and negatives become 0. For example 5,368,709,120 bytes is
        // "5.0" and 12.6 GB is "13".
        var gb = Math.Max(0L, bytes) / (1024.0 * 1024 * 1024);
        return gb >= 10
            ? Math.Round(gb).ToString("0", CultureInfo.CurrentCulture)
            : gb.ToString("0.0", CultureInfo.CurrentCulture);
    }
}

/// <summary>Where the panel stands in one fixed corner, moved only to dodge real controls.</summary>
public static class PresenterLoadPlace
{
    /// <summary>Near the top, centered in the right half; below a blocking control.</summary>
    public static Rectangle Bounds(
        int clientWidth,
        int clientHeight,
        Size desired,
        params Rectangle[] blocked)
    {
        var w = Math.Max(1, desired.Width);
        var h = Math.Max(1, desired.Height);
        var margin = 12;

        // The panel is never wider than the client minus both 12 pixel margins, and never narrower
        // than 1.
        var maxWidth = Math.Max(1, clientWidth - margin * 2);
        if (w > maxWidth)
        {
            w = maxWidth;
        }

        var rightHalf = Math.Max(0, clientWidth / 2);
        var band = clientWidth - rightHalf - margin;
        // Centres the panel in the right half when it fits between the midline and the right
        // margin. Otherwise it hugs the right margin.
        var x = w <= band
            ? rightHalf + Math.Max(0, (clientWidth - rightHalf - w) / 2)
            : Math.Max(margin, clientWidth - margin - w);
        var y = margin;

        var bounds = new Rectangle(x, y, w, h);

        if (blocked is not null)
        {
            foreach (var control in blocked)
            {
                if (control.Width <= 0 || control.Height <= 0)
                {
                    continue;
                }
                // Each control is grown by 8 pixels on every side, so the panel keeps clear of it.
                // Zero-sized controls are skipped.
                var grown = Rectangle.Inflate(control, 8, 8);
                if (bounds.IntersectsWith(grown))
                {
                    var below = grown.Bottom + 1;
                    // The panel moves below a control only when it still fits above the bottom
                    // margin. Controls are checked in order, so a later one can push it again.
                    if (below + h <= Math.Max(margin + h, clientHeight - margin))
                    {
                        bounds.Y = below;
                    }
                }
            }
        }

        // Pulls an overflowing panel back up, but only when the client is tall enough to hold it
        // plus a margin.
        if (bounds.Bottom > clientHeight - margin && clientHeight > h + margin)
        {
            bounds.Y = Math.Max(margin, clientHeight - margin - h);
        }

        if (bounds.Right > clientWidth - margin)
        {
            bounds.X = Math.Max(0, clientWidth - margin - bounds.Width);
        }

        return bounds;
    }
}
