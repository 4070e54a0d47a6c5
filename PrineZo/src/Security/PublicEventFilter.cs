using PrineZo.Modules.Videos.ViewModels;
using PrineZo.ViewModels;

namespace PrineZo.Security;

/// <summary>
/// Decides which church events outside visitors may see.
///
/// Google events follow the newsletter calendar's public/private rule.
/// Church events are public unless they carry a notification id.
/// </summary>
public static class PublicEventFilter
{
    /// <summary>
    /// Google visibility is judged by the newsletter calendar rule so both places agree.
    /// </summary>
    public static bool IsPublicGoogle(string? visibility) =>
        PrineZo.Newsletter.NewsletterCalendarRules.IsPublic(visibility);

    /// <summary>
    /// No notification id, zero or a negative id means public; any positive id hides the event.
    /// </summary>
    public static bool IsPublicChurchEvent(int? notificationId) =>
        !notificationId.HasValue || notificationId.Value <= 0;
}
