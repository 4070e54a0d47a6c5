using System;

namespace PrineZo
{
    /// <summary>
    /// Answers for a visitor: how they heard about the church and the date of their first visit.
    /// </summary>
    public static class VisitorEntry
    {
        // Stored keys for how a visitor heard about the church.
        public const string HeardBlank = "";
        public const string HeardFriend = "Friend";
        public const string HeardWebsite = "Website";
        public const string HeardDriveBy = "DriveBy";
        public const string HeardInvitation = "Invitation";
        public const string HeardOther = "Other";

        /// <summary>
        /// The blank key comes first and counts as a valid answer, meaning no choice was made.
        /// </summary>
        public static readonly string[] HeardKeys =
        {
            HeardBlank,
            HeardFriend,
            HeardWebsite,
            HeardDriveBy,
            HeardInvitation,
            HeardOther
        };

        public static bool IsKnownHeard(string key)
        {
            // Null is treated as the blank key, so it counts as known.
            if (key == null)
                key = string.Empty;

            foreach (string candidate in HeardKeys)
                if (candidate == key)
                    return true;

            return false;
        }

        // First visit defaults to the screen's date. If this same person had already been
        // recorded for that date, use the saved value instead of overwriting it.
        public static DateTime FirstVisit(DateTime screenDate, DateTime? storedDate)
        {
            // Years 1900 and earlier count as no saved date. A saved value keeps its time of day;
            // the default has none.
            if (storedDate.HasValue && storedDate.Value.Year > 1900 && screenDate.Date == storedDate.Value.Date)
                return storedDate.Value;

            return screenDate.Date;
        }
    }
}
