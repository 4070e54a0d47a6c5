namespace PrineZo
{
    /// <summary>The website plugin that ships with the program, for the church to upload to its WordPress site.</summary>
    public static class WebsitePluginFile
    {
        /// <summary>The plugin's file name; the plugin's REST routes are under lorlevel/v1.</summary>
        public const string FileName = "lorlevel.zip";

        /// <summary>Where the installer puts the plugin: the Resources folder beside the program.</summary>
        public static string InstalledPath()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", FileName);
        }
    }
}
