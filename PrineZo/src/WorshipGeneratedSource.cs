namespace PrineZo;

/// <summary>Where a generated worship deck gets its slides: the sermon notes e-mail, the prayer list or the church calendar.</summary>
public static class WorshipGeneratedSource
{
    public const string CheckEmail = "check-email";
    public const string Prayer = "prayer";
    public const string Calendar = "calendar";
}
