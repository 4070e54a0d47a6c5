/*
 * Holds the shared rules for what may reach the presentation slides. They come as SQL WHERE
 * fragments for queries and as two boolean checks for code that already has the flags in hand.
 */
namespace PrineZo
{
    // Decides which prayer requests may appear on the presentation slides.
    public static class PrayerPresentationRules
    {
        /// <summary>
        /// A NULL flag or id counts as 0, so rows with unset staff_only, class_id, notification_id
        /// or class_private still qualify. The last three clauses are ChurchOwnerSql plus
        /// NotClassPrivateSql.
        /// </summary>
        public const string ActivePowerPointSqlFilter =
            "active = 1 AND include_in_powerpoint = 1 AND (staff_only = 0 OR staff_only IS NULL) AND (class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0) AND (class_private = 0 OR class_private IS NULL)";

        public const string ChurchOwnerSql =
            "(class_id IS NULL OR class_id = 0) AND (notification_id IS NULL OR notification_id = 0)";

        public const string NotClassPrivateSql = "(class_private = 0 OR class_private IS NULL)";

        public const string MovedStatus = "Moved";

        public static bool IncludeInPresentation(bool requestedForPresentation, bool staffOnly)
        {
            // Staff-only overrides the request, so a staff-only item never shows even when asked
            // for.
            return requestedForPresentation && !staffOnly;
        }

        public static bool MayPromoteToSlides(bool staffOnly, bool classPrivate)
        {
            // Both flags must be false; either one alone blocks promotion.
            return !staffOnly && !classPrivate;
        }
    }
}
