using System;

namespace PrineZo
{
    /// <summary>One row of the visitors table: a person who visited, their visits, and whether to contact them.</summary>
    public sealed class Visitor
    {
        public int ID { get; set; }
        public int PersonId { get; set; }
        public bool PleaseContact { get; set; }
        public DateTime AttendanceDate { get; set; } = DateTime.Now.Date;
        public DateTime FirstAttendanceDate { get; set; } = DateTime.Now.Date;
        public DateTime LastAttendanceDate { get; set; } = DateTime.Now.Date;
        public int NumberOfVisits { get; set; }
        public string Comments { get; set; } = string.Empty;

        /// <summary>How the visitor heard of the church (Visitor_Heard* words), or empty.</summary>
        public string HowHeard { get; set; } = string.Empty;
    }
}
