namespace PrineZo
{
    //.USAGE
    //Pickup display that shows nothing. NurseryPickupDisplay uses it until another display is set in Current.
    // ---
    public sealed class NurseryPickupDisplayNone : INurseryPickupDisplay
    {
        /// <summary>
        /// Public so other code can make its own, though Instance is the shared one.
        /// </summary>
        public NurseryPickupDisplayNone()
        {
        }

        public static readonly NurseryPickupDisplayNone Instance = new NurseryPickupDisplayNone();

        public void ShowPickupCode(string childFirstName, string pickupCode)
        {
        }
    }

    //.USAGE
    //Passes the child's first name and pickup code to the current display.
    // ---
    public static class NurseryPickupDisplay
    {
        /// <summary>
        /// The setter replaces the display for all callers; the default display does nothing.
        /// </summary>
        public static INurseryPickupDisplay Current { get; set; } = NurseryPickupDisplayNone.Instance;

        public static void ShowPickupCode(string childFirstName, string pickupCode)
        {
            // Nulls are passed on as empty strings.
            Current.ShowPickupCode(childFirstName ?? string.Empty, pickupCode ?? string.Empty);
        }

        //.USAGE
        //Pure words for the pickup notice.
        //.PARAM churchName string Church name shown first.
        //.PARAM childFirstName string Child's first name.
        //.PARAM pickupCode string Pickup code, or empty or 0 for no code.
        // ---
        public static string Message(string churchName, string childFirstName, string pickupCode)
        {
            string church = string.IsNullOrWhiteSpace(churchName) ? "Church" : churchName.Trim();
            string child = string.IsNullOrWhiteSpace(childFirstName) ? "your child" : childFirstName.Trim();
            string text = church + ": Please come to the nursery for " + child + ".";
            string code = (pickupCode ?? string.Empty).Trim();
            // "0" means no code, like empty, so it adds no pickup code sentence.
            if (code.Length > 0 && code != "0")
            {
                text = text + " Pickup code " + code + ".";
            }

            return text;
        }
    }
}
