namespace PrineZo
{
    /// <summary>
    /// The street map on the canvass screens draws OpenStreetMap tiles and searches addresses
    /// over the internet; its failures are an outside service or a missing connection, logged
    /// but not mailed as faults.
    /// </summary>
    public static class CanvassMapErrors
    {
        public static bool IsExpected(string message, Exception ex)
        {
            if (string.IsNullOrEmpty(message))
            {
                return false;
            }
            return message.Contains("OpenStreetMap", StringComparison.Ordinal)
                || message.StartsWith("The street map address search failed", StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// What the website said when a website backup was refused or did not finish (see
    /// WebsiteBackupWork.LogReply): a setup state of the church's website, not a program fault.
    /// </summary>
    public static class WebsiteBackupFailures
    {
        public const string LogPrefix = "Website backup:";

        public static bool IsExpected(string message)
        {
            return message != null && message.StartsWith(LogPrefix, StringComparison.Ordinal);
        }
    }
}
