namespace PrineZo
{
    /// <summary>The announcements API key in the form the church website expects it.</summary>
    public static class AnnouncementsKeySync
    {
        /// <summary>The stored key without surrounding blanks; an empty string when none is stored.</summary>
        public static string NormalizeKey(string? key)
        {
            return (key ?? string.Empty).Trim();
        }
    }
}
