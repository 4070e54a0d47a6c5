using PrineZo.Polls;

namespace PrineZo.Newsletter;

/// <summary>The church's own web address and the newsletter addresses on it.</summary>
public static class NewsletterSite
{
    /// <summary>The church website: the ministry's own setting, else the site behind the announcements address.</summary>
    public static string ChurchAddress()
    {
        string preferred = ChurchTenantService.Instance.PreferredWebsiteUrl ?? string.Empty;
        return preferred.Trim().Length > 0 ? preferred.Trim() : EmailPollSync.SiteRoot(ChurchTenantService.Instance.AnnouncementsApiUrl);
    }

    /// <summary>Where a newsletter's unsubscribe link points; empty when the website is not set up.</summary>
    public static string UnsubscribeBase(string? announcementsApiUrl)
    {
        string root = EmailPollSync.SiteRoot(announcementsApiUrl);
        return root.Length == 0 ? string.Empty : root + "/wp-json/lorlevel/v1/newsletter/unsubscribe";
    }
}
