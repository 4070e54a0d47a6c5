namespace PrineZo
{
    /// <summary>Fixed names the program gives itself to other services.</summary>
    public static class ChurchText
    {
        /// <summary>
        /// The name shown to staff on outside services' consent and sign-in pages (for example
        /// Google Calendar's "application name").
        /// </summary>
        public const string StaffTitle = "LorleVel Ministry Management Software";
    }
}
