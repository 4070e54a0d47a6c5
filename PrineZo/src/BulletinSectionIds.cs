namespace PrineZo;

/// <summary>
/// The ids the built-in bulletin sections use.
/// </summary>
public static class BulletinSectionIds
{
    /// <summary>
    /// Section ids are lowercase, unlike the PascalCase feature ids.
    /// </summary>
    public const string Order = "order";
    public const string Scripture = "scripture";
    public const string Sermon = "sermon";
    public const string Prayers = "prayers";
    public const string Announcements = "announcements";
}
