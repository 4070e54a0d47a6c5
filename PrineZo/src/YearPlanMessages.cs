/*
 * Turns year-plan result codes and item statuses into display text. Each public method builds its
 * own key prefix and passes its own English table to the shared Lookup, which tries the Strings
 * entry first and the table second.
 */
using System;
using System.Collections.Generic;

namespace PrineZo
{
    /// <summary>
    /// The words the year-plan screens show for a <see cref="YearPlanActionResult"/> code and for an
    /// item's status. A Strings entry named "YearPlan_" + code (or "YearPlan_Status" + status) wins
    /// when there is one; otherwise the English text below is used, and an unknown value is shown as is.
    /// </summary>
    public static class YearPlanMessages
    {
        /// <summary>
        /// Keys compare ignoring case, so a code of "saved" still finds "The item was saved."
        /// </summary>
        private static readonly Dictionary<string, string> Results = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Saved"] = "The item was saved.",
            ["SavedRoomSkipped"] = "The item was saved. The room was not booked.",
            ["Removed"] = "The item was removed.",
            ["CalendarFailed"] = "The item was saved, but the church calendar could not be updated.",
            ["Conflict"] = "Someone else changed this item. The list has been refreshed; try again.",
            ["NeedNote"] = "Type a reason before sending the item back.",
            ["NeedTitle"] = "Type a name for the item.",
            ["NeedEnd"] = "The end must be after the start.",
            ["NeedCost"] = "The cost cannot be below zero.",
            ["NeedStaff"] = "Each staffing line needs a role and a count of at least one.",
            ["NotFound"] = "That item is no longer in the plan.",
            ["RemoveBlocked"] = "An approved item cannot be removed.",
            ["RoomAsk"] = "The room has a pending request at that time.",
            ["RoomBlocked"] = "The room is already booked by an approved reservation at that time.",
            ["WrongStatus"] = "The item is not in a status that allows this.",
        };

        /// <summary>
        /// The stored status name can differ from the shown word: "Proposed" is shown as
        /// "Submitted".
        /// </summary>
        private static readonly Dictionary<string, string> Statuses = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["Draft"] = "Draft",
            ["Proposed"] = "Submitted",
            ["Approved"] = "Approved",
            ["SentBack"] = "Sent back",
        };

        public static string For(string code) => Lookup("YearPlan_" + code, Results, code);

        public static string Status(string status) => Lookup("YearPlan_Status" + status, Statuses, status);

        private static string Lookup(string key, Dictionary<string, string> english, string value)
        {
            // A null value becomes empty so the dictionary lookup below does not throw. A null
            // code already makes the key just the prefix, for example "YearPlan_".
            value ??= string.Empty;
            string text = Strings.Get(key);
            // A Strings result equal to the key, or empty, counts as no translation and falls
            // through to the English table.
            if (!string.Equals(text, key, StringComparison.Ordinal) && !string.IsNullOrEmpty(text))
                return text;
            // For example, "NeedEnd" with no Strings entry gives "The end must be after the
            // start.", while an unlisted "Archived" is returned unchanged.
            return english.TryGetValue(value, out string words) ? words : value;
        }
    }
}
