namespace PrineZo
{
    // How a church paid approved help out, recorded back on the request so
    // the whole story lives in one place
    public static class BenevolencePay
    {
        public const string Check = "check";
        public const string GiftCard = "gift_card";
        public const string Vendor = "vendor";

        public static string Label(string method)
        {
            // A null or padded method still matches; anything unrecognised labels as empty, which
            // callers may replace with the raw text.
            switch ((method ?? string.Empty).Trim())
            {
                case Check: return Strings.Get("Benevolence_PayCheck");
                case GiftCard: return Strings.Get("Benevolence_PayGiftCard");
                case Vendor: return Strings.Get("Benevolence_PayVendor");
                default: return string.Empty;
            }
        }
    }
}
