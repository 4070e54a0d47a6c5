namespace PrineZo;

/// <summary>
/// The permission key for follow-up tasks, and which roles have it by default.
/// An admin passes above it.
/// </summary>
public static class FollowUpTaskAccess
{
    /// <summary>The setting's name, and the profile codeword that names it too.</summary>
    public const string Manage = "FollowUpTasks";

    /// <summary>
    /// Matched without regard to case, so "followuptasks" names the same key.
    /// </summary>
    public static bool IsKey(string moduleKey)
        => string.Equals(moduleKey, Manage, StringComparison.OrdinalIgnoreCase);

    /// <summary>A fresh role starts here: admins, staff, pastors, secretaries and office roles.</summary>
    public static bool DefaultOn(bool isAdmin, string roleName)
    {
        // Role names are matched by substring, so "Office Manager" or "Assistant Pastor" both
        // start with the feature on.
        if (isAdmin || Contains(roleName, "admin")) return true;
        return Contains(roleName, "staff") || Contains(roleName, "pastor")
            || Contains(roleName, "secretary") || Contains(roleName, "office");
    }

    /// <summary>
    /// A null role name reads as empty and matches no word.
    /// </summary>
    private static bool Contains(string roleName, string word)
        => (roleName ?? string.Empty).Contains(word, StringComparison.OrdinalIgnoreCase);
}
