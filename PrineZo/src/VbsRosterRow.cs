/*
 * Holds one child's line on a VBS roster: group, matching number, health notes, pickup names, and
 * the check-in and check-out flags.
 */
using System.Collections.Generic;

namespace PrineZo
{
    public sealed class VbsRosterRow
    {
        public int ChildId { get; set; }
        public string GroupName { get; set; } = string.Empty;
        public string ChildName { get; set; } = string.Empty;
        public int GroupId { get; set; }
        public int MatchingNumber { get; set; }
        public string Allergies { get; set; } = string.Empty;
        public string MedicalNotes { get; set; } = string.Empty;
        public List<string> Pickups { get; set; } = new();
        public bool CheckedIn { get; set; }
        public bool CheckedOut { get; set; }
    }
}
