using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PrineZo
{
    /// <summary>
    /// The copyright record of one media item: its licence, credit line, consent flags, the uses it
    /// is cleared for and when the licence runs out. One row of media_rights.
    /// </summary>
    public sealed class MediaRights
    {
        /// <summary>The licence vocabulary shown in the editor; index 0 is the "not known" entry.</summary>
        public static readonly string[] Licenses =
        {
            "Unknown", "Church-owned", "Permission given", "Licensed", "Public domain", "Creative Commons",
        };

        /// <summary>The uses a licence can allow, matched case-insensitively.</summary>
        public static readonly string[] Uses = { "Slides", "Stream", "Print", "Website" };

        public string License { get; set; } = "Unknown";
        public string Credit { get; set; } = string.Empty;
        public bool PeopleShown { get; set; }
        public bool MinorShown { get; set; }
        public bool ReleaseOnFile { get; set; }
        public List<string> AllowedUses { get; set; } = new List<string>();
        /// <summary>The last day the licence covers; null when it does not run out.</summary>
        public DateTime? Expires { get; set; }
    }
}
