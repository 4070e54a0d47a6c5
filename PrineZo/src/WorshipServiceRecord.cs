using System;

namespace PrineZo
{
    /// <summary>
    /// One worship_headcount row: the counted figure and the MUX.com online figure for one service
    /// on one date at one campus.
    /// </summary>
    public class WorshipServiceRecord
    {
        public DateTime Date { get; set; }
        public string ServiceKey { get; set; } = "sunday-morning";
        public string CampusKey { get; set; } = string.Empty;
        public int? InPerson { get; set; }
        public int? OnlineViewers { get; set; }
        public string AssetIds { get; set; } = string.Empty;
        public DateTime? PulledAt { get; set; }
        public string OnlineReason { get; set; } = string.Empty;
        public bool OnlineTyped { get; set; }
        public string EnteredBy { get; set; } = string.Empty;
        public DateTime UpdatedAt { get; set; }
        public string Note { get; set; } = string.Empty;
    }
}
