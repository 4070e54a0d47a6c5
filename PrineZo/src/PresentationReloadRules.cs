namespace PrineZo
{
    /// <summary>
    /// What the presentation PC does with a package found on the server: "Apply" installs it,
    /// "Banner" only announces it, "None" leaves things as they are.
    /// </summary>
    public static class PresentationReloadRules
    {
        /// <summary>
        /// An unchanged package needs nothing. A changed one is only announced while the
        /// presentation program is open inside the service window, so a running service is not
        /// replaced; otherwise it is installed.
        /// </summary>
        public static string Decide(bool updated, bool programOpen, bool withinServiceWindow)
        {
            if (!updated) return "None";
            return programOpen && withinServiceWindow ? "Banner" : "Apply";
        }
    }
}
