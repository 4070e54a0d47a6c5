using System.IO;

namespace PrineZo;

/// <summary>
/// The church's shared folders under the public profile (see
/// <see cref="ChurchTenantService.PublicDataRoot"/>): images, calendars, attachments, sign-in
/// authorizations and notification voice messages. Made at startup and when a church is prepared,
/// so no screen finds its folder missing.
/// </summary>
public static class ChurchDefaultFolders
{
    public static readonly string[] Names =
    {
        "Images",
        "Calendars",
        "Attachments",
        "Authorizations",
        "NotificationVoiceMessages",
    };

    /// <summary>Makes the folders of the active church. A failure is logged, never thrown.</summary>
    public static void EnsureInstalled()
    {
        ChurchTenant tenant;
        try
        {
            tenant = ChurchTenantService.Instance.Current;
        }
        catch (Exception ex)
        {
            SimpleFileLogger.LogWarning("The church folders were not made because no church profile could be read.", ex);
            return;
        }
        EnsureFor(tenant);
    }

    /// <summary>Makes the folders of one church.</summary>
    public static void EnsureFor(ChurchTenant tenant)
    {
        string root = RootFor(tenant);
        foreach (string name in Names)
        {
            string folder = Path.Combine(root, name);
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception ex)
            {
                SimpleFileLogger.LogWarning("The church folder " + folder + " could not be made.", ex);
            }
        }
    }

    /// <summary>The church's folder under the public profile; a blank folder name is Melronor's.</summary>
    public static string RootFor(ChurchTenant tenant)
    {
        string folderName = tenant == null || string.IsNullOrWhiteSpace(tenant.FolderName) ? "Melronor" : tenant.FolderName.Trim();
        return Path.Combine(ChurchTenantService.PublicProfileRoot, folderName);
    }
}
