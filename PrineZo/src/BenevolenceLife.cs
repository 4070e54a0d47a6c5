using System.Collections.Generic;

namespace PrineZo
{
    // Where a request stands in its life, worked out from its stored status and how it was paid:
    // requested, approved (the aid is logged), paid, needs information, sent back or declined
    public static class BenevolenceLife
    {
        public const string All = "";
        public const string Requested = "requested";
        public const string Approved = "approved";
        public const string Paid = "paid";
        public const string NeedsInfo = "needsinfo";
        public const string SentBack = "sentback";
        public const string Declined = "declined";

        // The status filter choices; the first (every status) is the default
        public static readonly IReadOnlyList<string> Filters = new[] { All, Requested, Approved, Paid, NeedsInfo, SentBack, Declined };

        public static string FromStored(string? status, string? payMethod)
        {
            switch (status)
            {
                case BenevolenceStatus.Approved:
                    // An approval becomes paid once a known pay method is recorded on its aid
                    return IsPayMethod(payMethod) ? Paid : Approved;
                case BenevolenceStatus.Declined:
                    return Declined;
                case BenevolenceStatus.NeedsInfo:
                    return NeedsInfo;
                case BenevolenceStatus.SentBack:
                    return SentBack;
                default:
                    return Requested;
            }
        }

        private static bool IsPayMethod(string? payMethod)
        {
            string method = (payMethod ?? string.Empty).Trim();
            return method == BenevolencePay.Check || method == BenevolencePay.GiftCard || method == BenevolencePay.Vendor;
        }

        // Approved help has its aid logged, so it counts as given whether or not the payment is recorded yet
        public static bool IsGiven(string? life)
        {
            return life == Approved || life == Paid;
        }

        public static string Label(string? life)
        {
            switch (life ?? string.Empty)
            {
                case All: return Strings.Get("BenevolenceAid_StatusAll");
                case Requested: return Strings.Get("BenevolenceAid_StatusRequested");
                case Approved: return Strings.Get("BenevolenceAid_StatusApproved");
                case Paid: return Strings.Get("BenevolenceAid_StatusPaid");
                case NeedsInfo: return Strings.Get("BenevolenceAid_StatusNeedsInfo");
                case SentBack: return Strings.Get("BenevolenceAid_StatusSentBack");
                case Declined: return Strings.Get("BenevolenceAid_StatusDeclined");
                default: return life;
            }
        }
    }
}
