using System.Globalization;

namespace PrineZo;

/// <summary>The online viewer count as the announcements' attendance slide writes it.</summary>
public static class AnnouncementViewerCount
{
    /// <summary>The count with group separators, or the slide's placeholder when it is not known.</summary>
    public static string ForSlide(int? viewers)
    {
        if (!viewers.HasValue || viewers.Value < 0) return Strings.Gen_Ppt_ViewersMissing;
        return viewers.Value.ToString("N0", CultureInfo.CurrentCulture);
    }
}
