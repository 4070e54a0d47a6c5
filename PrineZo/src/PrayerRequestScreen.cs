namespace PrineZo;

/// <summary>
/// Pure geometry helpers for the Prayer Requests screen.
/// </summary>
public static class PrayerRequestScreen
{
    public const int ClientWidth = 1024;
    public const int HeaderHeight = 64;
    public const int BarHeight = 120;
    public const int BodyPadding = 8;
    public const int RowGap = 8;
    public const int BodySlack = 8;
    public const int LeftColumnWidth = 328;

    /// <summary>
    /// Sum of every row height plus RowGap after each row.
    /// </summary>
    public static int Stack(int[] rows)
    {
        var total = 0;
        for (var i = 0; i < rows.Length; i++) total += rows[i] + RowGap;
        return total;
    }

    /// <summary>
    /// The taller column decides the height: left is 484 + 72 = 556, right is 588 + 80 = 668.
    /// </summary>
    public static int ContentHeight => Math.Max(Stack(LeftRows), Stack(RightRows));
    public static int BodyHeight => BodyPadding + ContentHeight + BodyPadding;
    /// <summary>
    /// 64 + (8 + 668 + 8) + 120 = 868.
    /// </summary>
    public static int ClientHeight => HeaderHeight + BodyHeight + BarHeight;

    /// <summary>Row heights of the left column in order.</summary>
    public static readonly int[] LeftRows =
    [
        48,
        148,
        48,
        48,
        48,
        24,
        32,
        44,
        44,
    ];

    /// <summary>Row heights of the right column in order.</summary>
    public static readonly int[] RightRows =
    [
        48,
        44,
        204,
        22,
        30,
        22,
        86,
        44,
        44,
        44,
    ];
}
